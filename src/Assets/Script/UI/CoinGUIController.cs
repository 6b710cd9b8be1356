/*
 * Keeps the menu's coin, best-score and top-speed labels in step with GameSave. It fills them once
 * in Awake and again whenever EventManager raises the matching change event, and it unsubscribes
 * on destroy when the manager still exists. The coin count turns red when it cannot pay
 * GameController.gameCost. AddCoins asks AdsManager for a rewarded video.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinGUIController : MonoBehaviour {

	public Text coins;
	public PlayAnim coinsAnim;

	public Text bestScore;
	public PlayAnim bestScoreAnim;

	public Text maxSpeed;

	AdsManager adsManager;


	void Awake () {
		adsManager = AdsManager.Instance;
		UpdateCoins();
		UpdateScore();
		UpdateMaxSpeed();
		
		EventManager.Instance.StartListening(GameEvents.COIN_CHANGE, UpdateCoins);
		EventManager.Instance.StartListening(GameEvents.BEST_CHANGE, UpdateScore);
		EventManager.Instance.StartListening(GameEvents.MAXSPEED_CHANGE, UpdateMaxSpeed);
	}

	void OnDestroy () {
		// The Instance check skips unsubscribing when no EventManager is left.
		if(EventManager.Instance) {
			EventManager.Instance.StopListening(GameEvents.COIN_CHANGE, UpdateCoins);
			EventManager.Instance.StopListening(GameEvents.BEST_CHANGE, UpdateScore);
			EventManager.Instance.StopListening(GameEvents.MAXSPEED_CHANGE, UpdateMaxSpeed);
		}
	}

	void UpdateCoins () {
		coins.text = GameSave.Instance.Coins.ToString();
		coinsAnim.PlayClip("Bump");
		if(GameSave.Instance.Coins < GameController.gameCost) {
			coins.color = Color.red;
		} else {
			coins.color = Color.white;
		}
	}

	void UpdateScore () {
		bestScoreAnim.PlayClip("Bump");
		bestScore.text = GameSave.Instance.BestScore.ToString();
	}
	
	void UpdateMaxSpeed () {
		float speed = GameSave.Instance.MaxSpeed;
		// Bumps the best-score animation, as UpdateScore does.
		bestScoreAnim.PlayClip("Bump");
		// Shown in km/h through the same rounding as the in-game gauge.
		maxSpeed.text = GameGUIController.ProcessSpeed(speed) + " KM/H";
	}

	public void AddCoins () {
		adsManager.ShowRewardedVideo("PLUS_BUTTON_PLACEMENT");
	}
}
