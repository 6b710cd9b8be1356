/*
 * Keeps player progress and settings in encrypted PlayerPrefs, as one Singleton. Properties read
 * or write their key on every access, with no cached copy, and the coin, best score and max speed
 * setters raise change events on EventManager. ON_REWARD amounts are held in a field and credited
 * on the next Update.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class GameSave : Singleton<GameSave>
{

    void Awake()
    {
        EventManager.Instance.StartListening(GameEvents.ON_REWARD, GiveReward);
    }

    void OnDestroy()
    {
        // EventManager may already be destroyed during teardown; Unity's overloaded null check
        // then skips the unsubscribe.
        if (EventManager.Instance) {
            EventManager.Instance.StopListening(GameEvents.ON_REWARD, GiveReward);
        }
    }

    /// <summary>
    /// Logs the reward to analytics and stores the amount instead of crediting it directly; Update
    /// applies it on the next frame.
    /// </summary>
    void GiveReward()
    {
        var gameAdditionalData = new Dictionary<string, object>();
        gameAdditionalData.Add("coins", GameController.shareRewardAmount);
        Analytics.CustomEvent("COINS_ADS_REWARD", gameAdditionalData);
        rewardCache = GameController.rewardAmount;
    }

    /// <summary>
    /// Pending reward coins. A second reward before the next Update replaces the first rather than
    /// adding to it.
    /// </summary>
    int rewardCache = 0;
    void Update()
    {
        // Zero or a negative value means nothing is pending. Resetting to zero after crediting
        // keeps the reward from being paid twice.
        if (rewardCache > 0) {
            AddCoins(rewardCache);
            rewardCache = 0;
        }
    }

    /// <summary>
    /// PlayerPrefs Getter and Setter
    /// </summary>
    public int HasBeenLauched
    {
        set
        {
            PlayerPrefsUtility.SetEncryptedInt("HasBeenLauched", value);
        }
        get
        {
            return PlayerPrefsUtility.GetEncryptedInt("HasBeenLauched", 0);
        }
    }

    public int PostScoreCycle
    {
        set
        {
            PlayerPrefsUtility.SetEncryptedInt("PostScoreCycle", value);
        }
        get
        {
            return PlayerPrefsUtility.GetEncryptedInt("PostScoreCycle", 0);
        }
    }

    public int PostScore
    {
        set
        {
            PlayerPrefsUtility.SetEncryptedInt("PostScore", value);
        }
        get
        {
            return PlayerPrefsUtility.GetEncryptedInt("PostScore", 0);
        }
    }

    public string Name
    {
        set
        {
            PlayerPrefsUtility.SetEncryptedString("name", value);
        }
        get
        {
            return PlayerPrefsUtility.GetEncryptedString("name", string.Empty);
        }
    }

    public string FacebookID
    {
        set
        {
            PlayerPrefsUtility.SetEncryptedString("FacebookID", value);
        }
        get
        {
            return PlayerPrefsUtility.GetEncryptedString("FacebookID", string.Empty);
        }
    }

    public int Coins
    {
        // Private, so all changes go through AddCoins or RemoveCoins. Each write fires COIN_CHANGE
        // to listeners.
        private set
        {
            PlayerPrefsUtility.SetEncryptedInt("coins", value);
            EventManager.Instance.TriggerEvent(GameEvents.COIN_CHANGE);
        }
        get
        {
            return PlayerPrefsUtility.GetEncryptedInt("coins", 0);
        }
    }

    public void AddCoins(int qty)
    {
        // Non-positive amounts are ignored. Example: with 1000 stored, AddCoins(250) writes 1250,
        // fires COIN_CHANGE once and plays the credit sound.
        if (qty > 0)
        {
            Coins += qty;
            SoundManager.Instance.PlayCoinCredit();
        }
    }

    public bool RemoveCoins(int qty)
    {
        // Example: with 300 stored, RemoveCoins(500) fails this check, logs an error and returns
        // false with no change. A zero amount that passes returns true and leaves the coins
        // untouched.
        if(EnoughCoins(qty))
        {
            if(qty > 0)
            {
                var gameAdditionalData = new Dictionary<string, object>();
                gameAdditionalData.Add("coins", qty);
                Analytics.CustomEvent("COINS_SPENT", gameAdditionalData);
                Coins -= qty;
                SoundManager.Instance.PlayCoinDebit();
            }

            return true;
        }

        Debug.LogError("Not enough coins");
        return false;

    }

    public bool EnoughCoins(int qty)
    {
        return Coins >= qty;
    }

    public int BestScore
    {
        // Writes whatever it is given and fires BEST_CHANGE; it does not compare with the stored
        // best.
        set
        {
            PlayerPrefsUtility.SetEncryptedInt("bestscore", value);
            EventManager.Instance.TriggerEvent(GameEvents.BEST_CHANGE);
        }
        get
        {
            return PlayerPrefsUtility.GetEncryptedInt("bestscore", 0);
        }
    }

    public float MaxSpeed
    {
        set
        {
            PlayerPrefsUtility.SetEncryptedFloat("maxspeed", value);
            EventManager.Instance.TriggerEvent(GameEvents.MAXSPEED_CHANGE);
        }
        get
        {
            return PlayerPrefsUtility.GetEncryptedFloat("maxspeed", 0f);
        }
    }

    public int Avatar
    {
        set
        {
            PlayerPrefsUtility.SetEncryptedInt("Avatar", value);
        }
        get
        {
            return PlayerPrefsUtility.GetEncryptedInt("Avatar", 0);
        }
    }

    public int Luge
    {
        set
        {
            PlayerPrefsUtility.SetEncryptedInt("Luge", value);
        }
        get
        {
            return PlayerPrefsUtility.GetEncryptedInt("Luge", 0);
        }
    }

    /// <summary>
    /// Zero means music is allowed; SoundManager plays music only when this reads 0.
    /// </summary>
    public int MusicMute
    {
        set
        {
            PlayerPrefsUtility.SetEncryptedInt("Music", value);
        }
        get
        {
            return PlayerPrefsUtility.GetEncryptedInt("Music", 0);
        }
    }
}
