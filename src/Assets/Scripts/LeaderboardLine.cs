/*
 * Fills one leaderboard row from a Facebook profile with its name and score. It uses the cached
 * picture when there is one, or else asks the Graph API for a 128 by 128 square picture.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class LeaderboardLine : MonoBehaviour {
    public FBProfile fbProfile;
    public Text name;
    public Text score;
    public Image pic;

	// Use this for initialization
	void Start () {
		// If no profile is set before Start, nothing is filled.
		if(fbProfile != null)
        {
            UpdateProfile();

            if(fbProfile.profilePic != null)
            {
                UpdateProfilePicture(fbProfile.profilePic);
            }
            else
            {
                FB.API("/" + fbProfile.id + "/picture?type=square&height=128&width=128", HttpMethod.GET, OnFBPicReady);
            }
        }
	}

    public void SetFBProfile(FBProfile profile)
    {
        fbProfile = profile;
    }

    void OnFBPicReady(IGraphResult result)
    {
        // If the request is cancelled or fails, the picture is left unchanged.
        if (!result.Cancelled && string.IsNullOrEmpty(result.Error))
        {
            UpdateProfilePicture(result.Texture);
        }
    }

    void UpdateProfilePicture(Texture2D texture)
    {
        pic.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f), 100);
    }

    void UpdateProfile()
    {
        name.text = fbProfile.name;
        score.text = fbProfile.score.ToString();
    }

    // Update is called once per frame
    void Update () {
		
		
	}
}
