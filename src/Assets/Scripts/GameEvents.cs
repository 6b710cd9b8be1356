/*
 * Holds the string names of game events shared by publishers and listeners on EventManager. For
 * example, GameSave listens for ON_REWARD and raises COIN_CHANGE, BEST_CHANGE and MAXSPEED_CHANGE.
 */
using UnityEngine;

public class GameEvents : MonoBehaviour
{
    /// <summary>
    /// A listener only hears a trigger made with exactly the same string, so these fields are the
    /// one source for each name.
    /// </summary>
    public static string START_GAME = "start_game";
    public static string PAUSE_GAME = "pause_game";
    public static string RESUME_GAME = "resume_game";
    public static string MORE_COINS = "more_coins";
    public static string COIN_CHANGE = "coin_change";
    public static string BEST_CHANGE = "best_change";
    public static string SCORE_CHANGE = "score_change";
    public static string MAXSPEED_CHANGE = "maxspeed_change";
    public static string ON_REWARD = "on_reward";
    public static string ON_SHARE_REWARD = "on_share_reward";
    public static string FB_PROFILE_READY = "fb_profile_ready";
    public static string FB_PIC_READY = "fb_pic_ready";
    public static string FB_LOGGED_IN = "fb_logged_in";
    public static string FB_SCORES_READY = "fb_scores_ready";
    public static string FB_INVITE_READY = "fb_invite_ready";

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
