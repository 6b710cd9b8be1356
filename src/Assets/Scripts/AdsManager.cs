/*
 * Shows a rewarded or interstitial ad for a placement only when that placement is ready. A
 * rewarded video raises ON_REWARD only if it is watched to the end.
 */
using UnityEngine.Advertisements;

public class AdsManager : Singleton<AdsManager> {

    public void ShowRewardedVideo(string placement) {
        if (Advertisement.IsReady(placement)) {
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleRewardedVideoResult;
            Advertisement.Show(placement, options);
        }
    }

    void HandleRewardedVideoResult(ShowResult result) {
        // Skipped or failed videos raise nothing.
        if (result == ShowResult.Finished) {
            EventManager.Instance.TriggerEvent(GameEvents.ON_REWARD);
        }
    }

    public void ShowInterstitial(string placement) {
        if (Advertisement.IsReady(placement)) {
            Advertisement.Show(placement);
        }
    }
}
