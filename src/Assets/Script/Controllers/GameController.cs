/*
 * Runs one luge run: setup resets the pipe world, level and score counters, charges the entry cost
 * and starts a countdown coroutine that switches the state to RUNNING. While running, FixedUpdate
 * reads the luge rigidbody's speed to track max speed and adds distance-based score scaled by
 * level and a cubic speed coefficient. Ring, coin and collision callbacks change level progression
 * or start a ragdoll crash, which calls GameOver after three seconds to total scores, update saved
 * records and award coins. Pause toggles Time.timeScale, and the share and score-posting listeners
 * unsubscribe themselves once called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class GameController : MonoBehaviour {

	/// <summary>
	/// FixedUpdate scores only in RUNNING; Setup sets WARMUP, PauseGame sets PAUSE, and the crash
	/// path sets GAMEOVER_CRASH then GAMEOVER.
	/// </summary>
	public enum State {
		SETUP,
		PAUSE,
		RUNNING,
		GAMEOVER_CRASH,
		GAMEOVER,
		WARMUP
	};
	public PipeSystem pipeSystem;
	Pipe currentPipe ;
	float worldRotation ;
	float avatarRotation ;
	Transform world ;
	Transform rotater;
	public Camera mainCamera ;
	public GameObject ragdollCamera;
	public GameObject ragdoll;
	public GameObject characterPrefab;
	public LugeController lugeController;
	public AvatarController avatarController;
	public GameGUIController gameGUIController;
	
	/// <summary>
	/// Static, so shared by every instance; gameCost is taken from the saved coins on each Setup,
	/// and coinHitReward is multiplied by coinHit in GameOver.
	/// </summary>
	public static int gameCost = 200;
	public static int rewardAmount = 1000;
	public static int shareRewardAmount = 500;
	public static int coinHitReward = 5;

	public int level = 1;
	public int levelLimit = 30;
	/// <summary>
	/// Fraction toward the next level; LevelUp raises the level only on a hit that arrives after
	/// this has reached 1.
	/// </summary>
	float levelProgression = 0;

	public bool isPaused = false;
	public State currentState;

	public float warmupTimeElapsed = 0;
	public int warmupCount = 3;
	public int warmupCurrentCount = 3;

	public float maxSpeed = 0;
	/// <summary>
	/// score already includes the speed bonus, and speedScore holds just the bonus part, which goes
	/// negative at low speed because the coefficient starts at 0.2.
	/// </summary>
	public float score = 0;
	public float speedScore = 0;
	public int coinHit =0;

	Texture2D shareScreenshoot;
	public Vector3 avatarLastPosition;

	AdsManager adsManager;

	void Start () {
		adsManager = AdsManager.Instance;
	}

	/// <summary>
	/// Unity calls Awake before Start, so Setup runs before adsManager is assigned.
	/// </summary>
	void Awake () {
		SoundManager soundManager = SoundManager.Instance;

		Setup();
	}

	public void FixedUpdate () {
		
		if(currentState == State.RUNNING) {
			UpdateSpeed();
			UpdateScore();
		}
	}

	void UpdateSpeed () {
		
		float speed = lugeController.GetComponent<Rigidbody>().velocity.magnitude;
		gameGUIController.SetSpeed(speed);
		
		// Speed counts toward the record only with a wheel on the ground, so airborne speed is
		// ignored.
		if(speed > maxSpeed && lugeController.CountGroundedWheels() > 0) {
			maxSpeed = speed;
		}
	}

	void UpdateScore () {
		
		if(lugeController.CountGroundedWheels() > 0) {
			// Example: a 0.5 move at level 3 gives addScore 1.5; at speed 20 the coefficient is
			// 1.002, so score gains about 1.503 and speedScore about 0.003.
			float avatarDelta = Vector3.Distance(avatarLastPosition, avatarController.transform.position);
			float addScore = avatarDelta * level;
			speedScore += (addScore * GetSpeedBonusCoef()) - addScore;
			score += addScore * GetSpeedBonusCoef();

			gameGUIController.SetScore(score);
		}
		
		// Updated even when airborne, so distance covered in the air is never scored.
		avatarLastPosition = avatarController.transform.position;
	}

	public void Setup () {
		
		worldRotation = 0 ;
		Pipe.bottomDrift = 0;

		pipeSystem.Setup();
		currentPipe = pipeSystem.SetupFirstPipe();

		world = pipeSystem.transform.parent ;

		level = 1;
		levelProgression = 0;

		SetupLevelUI(true);

		// Restores normal time in case the run is restarted from the pause popup, where timeScale
		// is 0.
		Time.timeScale = 1f;

		warmupTimeElapsed = 0;
		warmupCurrentCount = warmupCount;
		gameGUIController.SetWarmupText(warmupCurrentCount.ToString());

		maxSpeed = 0;
		score = 0;
		speedScore = 0;
		coinHit = 0;

		SoundManager.Instance.PlayBeep();

		currentState = State.WARMUP;

		// The coroutine runs alongside; Setup returns before the 1.5 second countdown ends.
		StartCoroutine(Warmup());

		avatarLastPosition = avatarController.transform.position;

		// The last position was just set, so the distance is zero; this only pushes the reset
		// score to the GUI when a wheel is grounded.
		UpdateScore();

		// Charged on every Setup, so RestartGame also costs a game.
		GameSave.Instance.RemoveCoins(gameCost);
	}

	public void RunGame () {
	
		Analytics.CustomEvent("RUN_GAME");

		avatarLastPosition = avatarController.transform.position;
		
		currentState = State.RUNNING;
		lugeController.RunGame();
	}

	public void RestartGame () {
		Setup();
		characterPrefab.GetComponent<FollowObject>().enabled = true;
		mainCamera.gameObject.SetActive(true);
		mainCamera.fieldOfView = 60;
		ragdollCamera.gameObject.SetActive(false);
		lugeController.Reset();
		avatarController.AvatarReset();

		// Taken again after the luge and avatar resets so scoring measures from the post-reset
		// position.
		avatarLastPosition = avatarController.transform.position;
		maxSpeed = 0;
		score = 0;
		speedScore = 0;
	}

	public void NextPipe () {
		currentPipe = pipeSystem.SetupNextPipe();
	}

	void SetupCurrentPipe () {
	   // Wraps into 0 to 360 with one correction; for example 350 plus 20 gives 370, stored as 10.
	   worldRotation += currentPipe.RelativeRotation ;
	   if(worldRotation < 0) {
		   worldRotation += 360;
	   } else if(worldRotation  >= 360) {
		   worldRotation -= 360;
	   }
	   world.localRotation = Quaternion.Euler(worldRotation,0,0);
   	}

	public void CharacterCollision () {
		characterPrefab.GetComponent<FollowObject>().enabled = false;
		mainCamera.gameObject.SetActive(false);
		ragdollCamera.gameObject.SetActive(true);

		avatarController.ActivateRagdollMode();
		StartCoroutine(GameOverCrash());
	}

	public void LevelHit () {
		LevelUp(0.05f);
		SoundManager.Instance.PlayBlueRing();
	}

	public void LevelSmallHit () {
		LevelUp(0.1f);
		SoundManager.Instance.PlayGreenRing();
	}

	public void RedRingHit () {
		ResetLevel();
		SoundManager.Instance.PlayRedRing();
	}

	public void CoinHit () {
		coinHit++;
		SoundManager.Instance.PlayCoinSingle();
	}
 
	void ResetLevel () {
		level = 1;
		levelProgression = 0;
		SetupLevelUI(false);
	}

	void LevelUp (float amount) {

		// Once progression has reached 1, the next hit advances the level and restarts progression
		// at that hit's amount, dropping any excess; at levelLimit, progression keeps growing.
		if(levelProgression >= 1 && level < levelLimit) {
			level ++;
			levelProgression = amount;
		} else {
			levelProgression += amount;
		} 
		SetupLevelUI(false);
   	}

   	void SetupLevelUI (bool isReset) {
	   	gameGUIController.UpdateLevel(levelProgression, level, level == levelLimit, isReset);
   	}

   	public void BackToMenu () {
   		Time.timeScale = 1f;
   		LoadingManager.LoadScene("Menu");
   	}

   	public void PauseGame () {
		gameGUIController.ShowPausePopup();
		isPaused = true;
		lugeController.Pause();
		// A zero timeScale halts FixedUpdate and the scaled WaitForSeconds waits in the
		// coroutines.
		Time.timeScale = 0f;
		currentState = State.PAUSE;
   	}

	public void ResumeGame () {
		gameGUIController.HidePausePopup();
		isPaused = false;
		// Always sets RUNNING, whatever the state was before pausing.
		currentState = State.RUNNING;
		lugeController.Resume();
		Time.timeScale = 1f;
   	}

	IEnumerator GameOverCrash () {
		lugeController.GameOverCrash();
		currentState = State.GAMEOVER_CRASH;
		// Scaled time, so a pause during the crash delay extends it.
		yield return new WaitForSeconds(3f);
		Debug.Log("GameOver Crash");
		GameOver();
	}

	IEnumerator Warmup () {
		gameGUIController.SetWarmupText("3");
		SoundManager.Instance.PlayBeep();
		yield return new WaitForSeconds(0.5f);
		gameGUIController.SetWarmupText("2");
		SoundManager.Instance.PlayBeep();
		yield return new WaitForSeconds(0.5f);
		gameGUIController.SetWarmupText("1");
		SoundManager.Instance.PlayBeep();
		yield return new WaitForSeconds(0.5f);
		gameGUIController.SetWarmupText(string.Empty);
		SoundManager.Instance.PlayShot();
		RunGame();
	}

	public void GameOver () {
		currentState = State.GAMEOVER;
		// Example: score 1200.4 and speedScore 200.2 give base 1000, final 1200 and speed bonus
		// 200.
		int baseScore  = Mathf.RoundToInt(score - speedScore);
		int finalScore = Mathf.RoundToInt(score);
		int speedScoreInt = Mathf.RoundToInt(speedScore);
		int earnedCoins = coinHitReward * coinHit;

		// Both records are compared before the saved values are overwritten below.
		bool newScore = GameSave.Instance.BestScore < finalScore;
		bool newSpeed = GameSave.Instance.MaxSpeed < maxSpeed;

		SoundManager.Instance.PlayEndGame();

		if(newScore || newSpeed) {
        	SoundManager.Instance.PlayApplause();
		}

		gameGUIController.DisplayScoreUI(
			maxSpeed, 
			baseScore, 
			speedScoreInt,
			finalScore, 
			coinHit, 
			earnedCoins,
			newScore,
			newSpeed
		);

		// While posting is off, the popup appears when the cycle count is a multiple of 5; the
		// count is then raised, so the popup next shows five game-overs later.
		if(GameSave.Instance.PostScoreCycle % 5 == 0 && GameSave.Instance.PostScore == 0) {
			gameGUIController.ShowPostScorePopup();
		}

		if(GameSave.Instance.PostScore == 0) {
			GameSave.Instance.PostScoreCycle ++;
		}

		if(newScore) {
			Analytics.CustomEvent("BEST_SCORE", new Dictionary<string, object>
				{
					{ "score", finalScore },
				}
			);
			GameSave.Instance.BestScore = finalScore;
		}

		// Runs after BestScore is saved, so a new best is the one posted.
		if(GameSave.Instance.PostScore == 1) {
			PostScore();
		}

		if(newSpeed) {
			Analytics.CustomEvent("BEST_SPEED", new Dictionary<string, object>
				{
					{ "speed", maxSpeed },
				}
			);
			GameSave.Instance.MaxSpeed = maxSpeed;
		}

		Analytics.CustomEvent("COINS_WIN", new Dictionary<string, object>
			{
				{ "coins", earnedCoins },
			}
		);

		GameSave.Instance.AddCoins(earnedCoins);
	}

	float GetSpeedBonusCoef () {
		float speed = lugeController.GetComponent<Rigidbody>().velocity.magnitude;
		// Cubic growth: speed 0 gives 0.2, 10 gives 0.301, 20 gives 1.002 and 30 gives 2.903.
		return 0.0001f * Mathf.Pow(speed,3) + 0.0001f * speed + 0.2f;
	}

	public void FBShare () {
		StartCoroutine(TakeScreenshot());
	}

	
	IEnumerator TakeScreenshot () {

	    // Waiting for the end of the frame lets ReadPixels copy the fully rendered screen.
	    yield return new WaitForEndOfFrame();
	    int width = Screen.width;
	    int height = Screen.height;
	    shareScreenshoot = new Texture2D(width, height, TextureFormat.RGB24, false);
	    // Read screen contents into the texture
	    shareScreenshoot.ReadPixels(new Rect(0, 0, width, height), 0, 0);
	    shareScreenshoot.Apply();

		// Centered pivot at 100 pixels per unit.
		Sprite img = Sprite.Create(shareScreenshoot, new Rect(0f, 0f, shareScreenshoot.width, shareScreenshoot.height), new Vector2(0.5f,0.5f ), 100.0f);
		gameGUIController.ShowSharePopUp(img);
	 }

	public void PostShare (UnityEngine.UI.Text caption) {
		// Registered before posting so the reward event is not missed; uses the screenshot stored
		// by TakeScreenshot.
		EventManager.Instance.StartListening(GameEvents.ON_SHARE_REWARD, OnShareReward);
		FacebookManager.Instance.PostShare(shareScreenshoot, caption.text);
	}

	public void OnShareReward () {

		// Logs a reward of 0 coins and adds no coins.
		Analytics.CustomEvent("COINS_SHARE_REWARD", new Dictionary<string, object>
			{
				{ "coins", 0 },
			}
		);

		EventManager.Instance.StopListening(GameEvents.ON_SHARE_REWARD, OnShareReward);
	}

	public void YesPostScore () {
		GameSave.Instance.PostScore = 1;
		PostScore();
	}

	public void PostScore () {
		if(FacebookManager.Instance.HasPublishPermission()) {
			FacebookManager.Instance.PostScore(GameSave.Instance.BestScore);
		} else {
			// Without publish permission, the player logs in first, and OnPostScoreLoggedIn
			// retries the post once.
			EventManager.Instance.StartListening(GameEvents.FB_LOGGED_IN, OnPostScoreLoggedIn);
			FacebookManager.Instance.Login(true);
		}
	}
	public void OnPostScoreLoggedIn () {
		EventManager.Instance.StopListening(GameEvents.FB_LOGGED_IN, OnPostScoreLoggedIn);
		if(FacebookManager.Instance.HasPublishPermission()) {
			FacebookManager.Instance.PostScore(GameSave.Instance.BestScore);
		}
	}

	public void GetCoins () {
		// Pausing freezes gameplay while the rewarded video plays.
		PauseGame();
		adsManager.ShowRewardedVideo("INGAME_PLACEMENT");
	}
}
