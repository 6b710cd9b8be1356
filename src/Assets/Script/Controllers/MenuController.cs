/*
 * Runs the menu. It starts the music and listens for Facebook scores and invitable friends,
 * rebuilding the leaderboard and invite lists from FacebookManager's data when they arrive. Play
 * saves the chosen luge and avatar before loading the game.
 */
using UnityEngine;

public class MenuController : MonoBehaviour {

	public MenuObject luge;
	public MenuObject avatar;

	public LeaderboardLine leaderboardLinePrefab;
	public Transform leaderboardContent;
	public InviteLine inviteLinePrefab;
	public Transform inviteContent;

	void Start () {
		SoundManager.Instance.PlayMenuMusic();
		EventManager.Instance.StartListening(GameEvents.FB_SCORES_READY, UpdateLeaderboard);
		EventManager.Instance.StartListening(GameEvents.FB_INVITE_READY, UpdateInvites);
	}

	void OnDestroy () {
		// Instance is null while the application is quitting, and then there is no manager left to
		// unsubscribe from.
		if(EventManager.Instance) {
			EventManager.Instance.StopListening(GameEvents.FB_SCORES_READY, UpdateLeaderboard);
			EventManager.Instance.StopListening(GameEvents.FB_INVITE_READY, UpdateInvites);
		}
	}

	public void Play () {
		GameSave.Instance.Luge = luge.index;
		GameSave.Instance.Avatar = avatar.index;
		LoadingManager.LoadScene(LoadingManager.GAME);
	}

	public void ToggleMusic () {
		// A MusicMute of 0 means the music plays. The toggle saves the flipped value and then
		// stops or restarts the menu music.
		if(GameSave.Instance.MusicMute == 0) {
			GameSave.Instance.MusicMute = 1;
			SoundManager.Instance.StopMusic();
		} else {
			GameSave.Instance.MusicMute = 0;
			SoundManager.Instance.PlayMenuMusic();
		}
	}

	public void FacebookLogin () {
		FacebookManager.Instance.Login(false);
	}

	void UpdateLeaderboard () {
		// Old lines are destroyed before the new set is built, so a repeated event doesn't stack
		// copies.
		foreach(LeaderboardLine line in leaderboardContent.GetComponentsInChildren<LeaderboardLine>()) {
			Destroy(line.gameObject);
		}
		foreach(FBProfile profile in FacebookManager.Instance.leaderboard) {
			Instantiate(leaderboardLinePrefab, leaderboardContent).SetFBProfile(profile);
		}
	}

	void UpdateInvites () {
		foreach(InviteLine line in inviteContent.GetComponentsInChildren<InviteLine>()) {
			Destroy(line.gameObject);
		}
		foreach(FBProfile profile in FacebookManager.Instance.invitableFriends) {
			Instantiate(inviteLinePrefab, inviteContent).SetFBProfile(profile);
		}
	}
}
