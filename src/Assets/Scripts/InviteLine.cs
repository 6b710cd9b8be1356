/*
 * Shows one invite row for a Facebook profile: the name, and a picture taken from the profile's
 * cached texture or else downloaded from its picture link.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InviteLine : MonoBehaviour {
    public FBProfile fbProfile;
    public Text name;
    public Image pic;

	// Use this for initialization
	void Start () {
        // The profile must be set, by SetFBProfile or the inspector, before Start runs; otherwise
        // the row stays blank.
        if (fbProfile != null)
        {
            UpdateProfile();

            if (fbProfile.profilePic != null) {
                UpdateProfilePicture(fbProfile.profilePic);
            } else {
                StartCoroutine(GetProfilePicture(fbProfile.pictLink));
            }
        }
	}

    public void SetFBProfile(FBProfile profile) {
        fbProfile = profile;
    }

    IEnumerator GetProfilePicture(string url) {
        using (WWW www = new WWW(url))
        {
            // Wait for download to complete
            yield return www;

            UpdateProfilePicture(www.texture);
        }
    }

    void UpdateProfilePicture(Texture2D texture)
    {
        // Uses the whole texture as the sprite, with the pivot at its centre, at 100 pixels per
        // unit.
        pic.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
    }

    void UpdateProfile()
    {
        name.text = fbProfile.name;
    }

    // Update is called once per frame
    void Update () {
		
	}
}
