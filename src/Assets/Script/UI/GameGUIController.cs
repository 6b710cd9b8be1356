/*
 * Runs the in-game HUD and end-of-run screen: level multiplier with progress bar, score measured
 * against the cached best score, speed gauge, warmup banner, and pause, share and post-score
 * popups. Awake starts game music, caches the best score and shows a score of 0. It then listens
 * for coin and best-score changes, which also switch between coin and restart buttons depending on
 * whether the player can pay GameController.gameCost.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameGUIController : MonoBehaviour {

	public Text levelText;
	public Text levelBoostText;

	/// <summary>
	/// lastFill and lastLevel keep the previous UpdateLevel values so a drop can be detected.
	/// </summary>
	float lastFill;

	int lastLevel = 1;

	public GameObject warmupPanel;
	public Text warmupText;

	public Image levelProgressBar;
	public GameObject level;

	public GameObject scoreUI;
	public Text scoreText;
	public Image scoreFill;

	public Text speedText;
	public Image speedFill;

	public Text maxSpeedText;
	public Text speedBonusText;
	public Text baseScoreText;
	public Text finalScoreText;
	public Text coinQtyText;
	public Text coinEarnText;
	public GameObject newBestScore;
	public GameObject newBestSpeed;

	public GameObject buttonCoinGO;
	public GameObject buttonRestartGO;
	public GameObject buttonCoinPause;
	public GameObject buttonRestartPause;

	public GameObject pausePopUp;

	public GameObject sharePopUp;
	public Image shareImage;
	public Text shareText;

	public GameObject postScorePopup;
	
	int bestScoreCache;

	void Awake () {
		SoundManager.Instance.PlayGameMusic();
		CheckCoinsButtons();

		UpdateScore();
		SetScore(0);

		EventManager.Instance.StartListening(GameEvents.COIN_CHANGE, CheckCoinsButtons);
		EventManager.Instance.StartListening(GameEvents.BEST_CHANGE, UpdateScore);
	}

	void OnDestroy () {
		if(EventManager.Instance) {
			EventManager.Instance.StopListening(GameEvents.COIN_CHANGE, CheckCoinsButtons);
			EventManager.Instance.StopListening(GameEvents.BEST_CHANGE, UpdateScore);
		}
	}

	void UpdateScore () {
		bestScoreCache = GameSave.Instance.BestScore;
	}

	/// <summary>
	/// maxReached turns the level text yellow and leaves levelBoostText as it was. A lower level,
	/// or the same level with less progress, turns both red unless isReset. Example: after (0.5,
	/// 3), calling (0.2, 3) gives red and (0.2, 4) gives white.
	/// </summary>
	public void UpdateLevel (float progress, int lvl, bool maxReached = false, bool isReset = false) {

		if(maxReached) {
			levelText.color = Color.yellow;
		} else if((lastLevel > lvl && !isReset) || (lastLevel == lvl && lastFill > progress && !isReset)) {
			levelText.color = Color.red;
			levelBoostText.color = Color.red;
		} else {
			levelText.color = Color.white;
			levelBoostText.color = Color.white;
		}


		levelText.text = "X " + lvl;
		levelProgressBar.fillAmount = progress;
		level.GetComponent<Animation>().Play("Bump");

		lastLevel = lvl;
		lastFill = progress;
	}

	void Update () {
	}
	
	public void PausePopUpSwitch () {
		if(pausePopUp.activeInHierarchy) {
			pausePopUp.SetActive(false);
		} else {
			pausePopUp.SetActive(true);
		}
	}

	public void ShowPausePopup () {
		pausePopUp.SetActive(true);
	}

	public void HidePausePopup () {
		pausePopUp.SetActive(false);
	}

	public void SetScore (float score) {
		scoreText.text = Mathf.RoundToInt(score).ToString();

		// Fill is score over best score, e.g. 250 / 200 = 1.25, which also turns the text yellow.
		// With no best score yet the bar is full and the text color is left unchanged.
		if(bestScoreCache != 0) {
			float delta = score / bestScoreCache;
			scoreFill.fillAmount = delta;

			if(delta > 1) {
				scoreText.color = Color.yellow;
			} else {
				scoreText.color = Color.white;
			}

		} else {
			scoreFill.fillAmount = 1;
		}
	}
 
	public void SetSpeed (float speed) {
		float processedSpeed = ProcessSpeed(speed);
		speedText.text = processedSpeed.ToString();
		speedFill.fillAmount = ProcessSpeedFillAmount(speed);
	}

	public void SetWarmupText (string text) {
		// Only an empty string hides the banner; the text is assigned either way.
		if(text == string.Empty) {
			warmupPanel.SetActive(false);
		} else {
			warmupPanel.SetActive(true);
		}
		warmupText.text = text;
	}

	public static float ProcessSpeed (float speed) {
		// Converts m/s to whole km/h, e.g. 25 m/s gives 90.
		return Mathf.Round((speed * 3600) / 1000);
	}

	public float ProcessSpeedFillAmount (float speed) {
		// The gauge fills fully at 170 km/h, e.g. 85 km/h gives 0.5.
		return Mathf.Clamp(ProcessSpeed(speed) / 170f, 0, 1);
	}

	public void DisplayScoreUI (
		float maxSpeed,
		int baseScore, 
		int speedBonus, 
		int finalScore, 
		int coinQty,
		int coinEarn,
		bool newScore, 
		bool newSpeed
	) {
		scoreUI.SetActive(true);

		if(newScore) {
			newBestScore.SetActive(true);
		} else {
			newBestScore.SetActive(false);
		}

		if(newSpeed) {
			newBestSpeed.SetActive(true);
		} else {
			newBestSpeed.SetActive(false);
		}

		maxSpeedText.text = ProcessSpeed(maxSpeed) + " KM/H";

		speedBonusText.text = speedBonus.ToString();
		baseScoreText.text = baseScore.ToString();
		finalScoreText.text = finalScore.ToString();
		coinQtyText.text = coinQty + " X";
		coinEarnText.text = "+" + coinEarn;

		// Refreshes the buttons so the end screen matches the current coin total.
		CheckCoinsButtons();
	}

	/// <summary>
	/// The game-over and pause button pairs are switched together, and in each pair exactly one
	/// button is shown.
	/// </summary>
	void CheckCoinsButtons () {

		if(GameSave.Instance.Coins < GameController.gameCost) {
			buttonCoinGO.SetActive(true);
			buttonRestartGO.SetActive(false);

			buttonCoinPause.SetActive(true);
			buttonRestartPause.SetActive(false);
		} else {
			buttonCoinGO.SetActive(false);
			buttonRestartGO.SetActive(true);

			buttonCoinPause.SetActive(false);
			buttonRestartPause.SetActive(true);
		}
	}

	public void ShowSharePopUp (Sprite image) {
		shareImage.sprite = image;
		sharePopUp.SetActive(true);
	}

	public void ShowPostScorePopup () {
		postScorePopup.SetActive(true);
	}
}
