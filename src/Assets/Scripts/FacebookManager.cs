/*
 * Talks to the Facebook SDK for the game. It signs in with read or publish permissions, then
 * fetches the app's scores and the invitable friends. Each list is turned into FBProfile objects,
 * and an event is raised so listeners such as the menu can redraw. It also posts the player's
 * score and shares a screenshot with a caption, asking for publish permission first if needed and
 * raising ON_SHARE_REWARD when the post succeeds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook.Unity;

public class FacebookManager : Singleton<FacebookManager> {
    static readonly List<string> readPermissions = new List<string> { "public_profile", "user_friends" };
    static readonly List<string> publishPermissions = new List<string> { "publish_actions" };

    public List<FBProfile> leaderboard = new List<FBProfile>();
    public List<FBProfile> invitableFriends = new List<FBProfile>();

    void Awake() {
        // Init is skipped when the SDK is already initialized.
        if (!FB.IsInitialized) {
            FB.Init();
        }
    }

    public void Login(bool publish) {
        if (publish) {
            FB.LogInWithPublishPermissions(publishPermissions, OnLogin);
        } else {
            FB.LogInWithReadPermissions(readPermissions, OnLogin);
        }
    }

    void OnLogin(ILoginResult result) {
        // The login callback also runs after a failed or cancelled login, so the login state is
        // checked rather than the result.
        if (FB.IsLoggedIn) {
            EventManager.Instance.TriggerEvent(GameEvents.FB_LOGGED_IN);
            FB.API("/app/scores", HttpMethod.GET, OnScores);
            FB.API("/me/invitable_friends", HttpMethod.GET, OnInvitableFriends);
        }
    }

    public bool HasPublishPermission() {
        return FB.IsLoggedIn && AccessToken.CurrentAccessToken.Permissions.Contains(publishPermissions[0]);
    }

    void OnScores(IGraphResult result) {
        if (string.IsNullOrEmpty(result.Error)) {
            leaderboard = Profiles(result);
            EventManager.Instance.TriggerEvent(GameEvents.FB_SCORES_READY);
        }
    }

    void OnInvitableFriends(IGraphResult result) {
        if (string.IsNullOrEmpty(result.Error)) {
            invitableFriends = Profiles(result);
            EventManager.Instance.TriggerEvent(GameEvents.FB_INVITE_READY);
        }
    }

    List<FBProfile> Profiles(IGraphResult result) {
        // An entry without a score makes GetValueOrDefault return null, and Convert.ToInt32(null)
        // is 0, so invitable friends get a score of 0.
        return ((List<object>)result.ResultDictionary["data"]).Cast<Dictionary<string, object>>().Select(entry => new FBProfile {
            id = (string)entry["id"], name = (string)entry["name"], score = System.Convert.ToInt32(entry.GetValueOrDefault("score")), pictLink = (string)entry["picture"]
        }).ToList();
    }

    public void PostScore(int score) {
        WWWForm form = new WWWForm();
        form.AddField("score", score.ToString());
        FB.API("/me/scores", HttpMethod.POST, null, form);
    }

    public void PostShare(Texture2D image, string caption) {
        if (!HasPublishPermission()) {
            // Without publish permission, this asks for it and retries once it is granted. If
            // permission is still refused, nothing is posted.
            FB.LogInWithPublishPermissions(publishPermissions, result => {
                if (HasPublishPermission()) {
                    PostShare(image, caption);
                }
            });
            return;
        }
        WWWForm form = new WWWForm();
        form.AddBinaryData("image", image.EncodeToPNG(), "screenshot.png");
        form.AddField("caption", caption);
        FB.API("/me/photos", HttpMethod.POST, OnShared, form);
    }

    void OnShared(IGraphResult result) {
        if (string.IsNullOrEmpty(result.Error)) {
            EventManager.Instance.TriggerEvent(GameEvents.ON_SHARE_REWARD);
        }
    }
}
