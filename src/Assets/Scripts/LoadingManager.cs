/*
 * Runs a Loading scene placed between other scenes. LoadScene stores the route in static fields
 * and opens Loading. Its Awake grants first-launch coins, logs the app launch and may show an
 * interstitial when returning from the game to the menu. It then loads the target scene
 * asynchronously behind a progress bar.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using System.Collections;

public class LoadingManager : MonoBehaviour {

    #region Primitives
    AsyncOperation sceneAO;
    #endregion

    #region References
    [SerializeField] GameObject loadingUI;
    [SerializeField] UnityEngine.UI.Image loadingProgbar;
    [SerializeField] UnityEngine.UI.Text loadingText;
    #endregion

    #region Datas
    /// <summary>
    /// Static, so the route survives scene loads. nextScene starts as Menu, so the first pass
    /// through Loading opens the menu.
    /// </summary>
    public static string previousScene = null;
    public static string nextScene = LoadingManager.MENU;
    public const string MENU = "Menu";
    public const string GAME = "Luge";
    #endregion

    const float LOAD_READY_PERCENTAGE = .9f;

    AdsManager adsManager;
    FacebookManager facebookManager;

    void Awake() {
        Debug.Log("Loading Awake");
        adsManager = AdsManager.Instance;
        
        // The first launch only grants 1000 coins; it logs no launch event and shows no ad.
        if (GameSave.Instance.HasBeenLauched == 0) {
            GameSave.Instance.AddCoins(1000);
            GameSave.Instance.HasBeenLauched = 1;
        }
        else {
            Debug.Log("Loading Interstitial check");
            if(previousScene == null) {
                Analytics.CustomEvent("LAUNCH_APP");
            }
            if (previousScene == GAME && nextScene == MENU) {
                Debug.Log("Loading Show Inter MENU");
                adsManager.ShowInterstitial("LOADING_MENU_PLACEMENT");
            }
        }
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
		facebookManager = FacebookManager.Instance;
		ChangeScene(nextScene);
	}

    public static void LoadScene(string sceneName) {
		// For example, going from Luge to Menu leaves previousScene as Luge and nextScene as Menu.
		previousScene = LoadingManager.nextScene;
        LoadingManager.nextScene = sceneName;
		SceneManager.LoadScene("Loading");
	}

    void ChangeScene(string sceneName) {
        loadingUI.SetActive(true);
        loadingText.text = "LOADING...";
        StartCoroutine(LoadingSceneRealProgress(sceneName));
    }

    IEnumerator LoadingSceneRealProgress(string sceneName) {
        yield return new WaitForSeconds(1f);
        sceneAO = SceneManager.LoadSceneAsync(sceneName);

        while (!sceneAO.isDone) {
            loadingProgbar.fillAmount = sceneAO.progress;
            // Unity's progress stops at 0.9 until the scene activates, so the bar jumps to full
            // there; at 0.45 it is about half full.
            if (sceneAO.progress >= LOAD_READY_PERCENTAGE) {
                loadingProgbar.fillAmount = 1f;
            }
            yield return null;
        }
    }
}
