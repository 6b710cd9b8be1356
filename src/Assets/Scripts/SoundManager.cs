/*
 * Plays all game audio from one Singleton object. Awake loads every clip from Resources, replacing
 * any inspector values, and adds two AudioSources: a looping music source at volume 0.2 and an
 * effects source at full volume. Effects are played as one-shots so they can overlap. Music calls
 * first check the MusicMute preference in GameSave, and the music source follows app pause and
 * resume.
 */
using UnityEngine;

public class SoundManager : Singleton<SoundManager> {
    public AudioClip endGame;

    public AudioClip blueRing;
    public AudioClip greenRing;
    public AudioClip redRing;
    public AudioClip coinSingle;
    public AudioClip coinDebit;
    public AudioClip coinCredit;
    public AudioClip crash;
    public AudioClip shot;
    public AudioClip beep;
    public AudioClip button;
    public AudioClip applause;

    public AudioClip menuMusic;
    public AudioClip gameMusic1;
    public AudioClip gameMusic2;

    AudioSource musicSource;
    AudioSource effectSource;

    void Awake() {
        // Paths are relative to a Resources folder. A missing file gives null, and the as cast
        // leaves the field null.
        crash = Resources.Load("Sounds/crash") as AudioClip;
        shot = Resources.Load("Sounds/shot") as AudioClip;
        beep = Resources.Load("Sounds/beep") as AudioClip;
        button = Resources.Load("Sounds/button") as AudioClip;

        coinSingle = Resources.Load("Sounds/Coins_Single_41") as AudioClip;
        coinDebit = Resources.Load("Sounds/Coins_Few_42") as AudioClip;
        coinCredit = Resources.Load("Sounds/Coins_Few_41") as AudioClip;

        blueRing = Resources.Load("Sounds/DM-CGS-03") as AudioClip;
        greenRing = Resources.Load("Sounds/DM-CGS-03-high-pitch") as AudioClip;
        redRing = Resources.Load("Sounds/RedRing") as AudioClip;

        endGame = Resources.Load("Sounds/sirene") as AudioClip;
        applause = Resources.Load("Sounds/applause") as AudioClip;

        menuMusic = Resources.Load("Musics/DST-GlassView") as AudioClip;
        gameMusic1 = Resources.Load("Musics/DST-AngryMod") as AudioClip;
        gameMusic2 = Resources.Load("Musics/DST-MechaNoir") as AudioClip;

        // The sources are created here, so none of the play methods can work before Awake.
        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.loop = true;
        musicSource.volume = 0.2f;

        effectSource = gameObject.AddComponent<AudioSource>();
        effectSource.volume = 1f;
    }

    void OnApplicationPause(bool pause)
    {
        // Pausing the app pauses music; returning resumes it, subject to the mute preference.
        if (!pause) {
            ResumeMusic();
        } else {
            PauseMusic();
        }
    }

    public void PlayCrash() {
        // Effects do not check MusicMute; only music follows that preference.
        effectSource.PlayOneShot(crash);
    }

    public void PlayShot() {
        effectSource.PlayOneShot(shot);
    }

    public void PlayBeep() {
        effectSource.PlayOneShot(beep);
    }

    public void PlayButton() {
        effectSource.PlayOneShot(button);
    }

    public void PlayCoinSingle() {
        effectSource.PlayOneShot(coinSingle);
    }

    public void PlayCoinDebit() {
        effectSource.PlayOneShot(coinDebit);
    }

    public void PlayCoinCredit() {
        effectSource.PlayOneShot(coinCredit);
    }

    public void PlayBlueRing() {
        effectSource.PlayOneShot(blueRing);
    }

    public void PlayGreenRing() {
        effectSource.PlayOneShot(greenRing);
    }

    public void PlayRedRing() {
        effectSource.PlayOneShot(redRing);
    }

    public void PlayEndGame() {
        effectSource.PlayOneShot(endGame);
    }

    public void PlayApplause() {
        effectSource.PlayOneShot(applause);
    }

    /// <summary>
    /// Reports the source's own mute flag, which is separate from the MusicMute preference in
    /// GameSave.
    /// </summary>
    public bool IsMusicMuted() {
        return musicSource.mute;
    }


    public void PlayGameMusic() {
        // When music is muted the call does nothing, and any current track keeps playing as it
        // was.
        if (GameSave.Instance.MusicMute == 0) {
            musicSource.Stop();
            float rdm = Random.value;
            // Random.value lies in [0, 1], so each track is picked about half the time; 0.3 picks
            // the first and 0.7 the second.
            if (rdm < 0.5f) {
                musicSource.clip = gameMusic1;
            }
            else {
                musicSource.clip = gameMusic2;
            }
            musicSource.Play();
        }
    }

    public void PlayMenuMusic() {
        if (GameSave.Instance.MusicMute == 0) {
            musicSource.Stop();
            musicSource.clip = menuMusic;
            musicSource.Play();
        }
    }

    public void StopMusic() {
        musicSource.Stop();
    }

    public void PauseMusic() {
        musicSource.Pause();
    }

    public void ResumeMusic() {
        // Guards against a call before Awake has created the source.
        if (musicSource != null) {
            if (GameSave.Instance.MusicMute == 0) {
                musicSource.Play();
            }
        }
    }

    void Update() {

    }
}
