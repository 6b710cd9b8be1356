// One test a job of ../shared/JOBS.md, driven through the example's scenes and commands, then the rules they rest on.
using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using State = GameController.State;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests : IDisposable {
    readonly string prefs = Path.GetTempFileName();
    readonly StringWriter output = new();

    // Each test: a first launch, in the menu.
    public GameTests() {
        File.Delete(prefs);
        Console.SetOut(output);
        Game.Start(prefs);
        Run("wait 1.5");
    }

    public void Dispose() => File.Delete(prefs);

    int Count(string printed) => output.ToString().Split(printed).Length - 1;
    static void Run(params string[] commands) => Array.ForEach(commands, Game.Command);
    static string Text(string name) => Game.Find<Text>(name).text;
    static Color ColorOf(string name) => Game.Find<Text>(name).color;
    static float Fill(string name) => Game.Find<Image>(name).fillAmount;
    static bool Active(string name) => Game.Find<Transform>(name) != null;
    static GameSave Save => GameSave.Instance;
    static void End() => Run("ground off", "wait 4.1");
    static void Restart() => Run("click NoPostScore", "ground on", "click buttonRestartGO", "wait 1.6");

    static GameController Play() {
        Run("click Play", "wait 3");
        return Object.FindObjectOfType<GameController>();
    }

    [Fact]
    public void LaunchGivesCoinsOnceAndTheAdComesBackFromARun() {
        Game.Start(prefs);
        Run("wait 1.02");
        Assert.Equal(("LOADING...", true), (Text("loadingText"), Fill("loadingProgbar") > 0));
        Run("wait 0.1");
        Assert.Equal("1000", Text("coins"));
        Play();
        Assert.Equal((1, 0), (Count("LAUNCH_APP"), Count("[ad]")));
        Run("click Pause", "click Menu", "wait 1.5");
        Assert.Equal(1, Count("[ad] LOADING_MENU_PLACEMENT"));
    }

    [Fact]
    public void MenuRecordsUpdateAndBump() {
        Animation coins = Game.Find<Animation>("coins"), best = Game.Find<Animation>("bestScore");
        coins.Stop();
        Assert.True(Save.RemoveCoins(800) && coins.isPlaying && ColorOf("coins") == Color.white);
        Assert.False(Save.RemoveCoins(201));
        Save.RemoveCoins(1);
        Save.BestScore = 450;
        best.Stop();
        Save.MaxSpeed = 50;
        Assert.Equal(("199", Color.red, "450", "180 KM/H", true), (Text("coins"), ColorOf("coins"), Text("bestScore"), Text("maxSpeed"), best.isPlaying));
    }

    [Fact]
    public void RewardedVideoGivesCoinsInTheMenuAndInAPausedRun() {
        Run("click AddCoins", "wait 0.1");
        Advertisement.result = ShowResult.Skipped;
        Run("click AddCoins", "wait 0.1");
        Assert.Equal("2000", Text("coins"));
        Advertisement.result = ShowResult.Finished;
        Save.RemoveCoins(1700);
        GameController game = Play();
        Run("click Pause", "click buttonCoinPause", "wait 0.1");
        Assert.Equal((1100, State.PAUSE, true, false), (Save.Coins, game.currentState, Active("buttonRestartPause"), Active("buttonCoinPause")));
    }

    [Fact]
    public void TappedLugeAndRiderChangeAndTheRunShowsThem() {
        MenuObject luge = Game.Find<MenuObject>("Luge"), rider = Game.Find<MenuObject>("Rider");
        Assert.NotEqual(Quaternion.identity, luge.transform.rotation);
        Run("tap Luge", "tap Rider");
        Assert.Equal(("Luge1", "Helmet1", true), (luge.objectRenderer.material.name, rider.objectRenderer.materials[1].name, rider.female.activeSelf));
        Play();
        Assert.Equal("Luge1", Game.Find<MeshRenderer>("mainBody").material.name);
        Assert.Equal(["Skin1", "Helmet1"], Game.Find<MeshRenderer>("Body").materials.Select(m => m.name));
    }

    [Fact]
    public void MusicFollowsTheSwitchAndTheBackground() {
        AudioSource music = SoundManager.Instance.GetComponent<AudioSource>();
        Run("background on");
        Assert.Equal(("DST-GlassView", false), (music.clip.name, music.isPlaying));
        Run("background off");
        Assert.True(music.isPlaying);
        Run("click Music", "background on", "background off", "click Play", "wait 3");
        Assert.False(music.isPlaying);
    }

    [Fact]
    public void FacebookSignInListsPlayersAndFriendsToInvite() {
        Run("friend Ann 120", "friend Bob", "click Facebook", "click Facebook", "wait 0.1");
        LeaderboardLine line = Object.FindObjectsOfType<LeaderboardLine>().Single();
        InviteLine invite = Object.FindObjectsOfType<InviteLine>().Single();
        Assert.Equal(("Ann", "120", "Bob"), (line.name.text, line.score.text, invite.name.text));
        Assert.True(line.pic.sprite != null && invite.pic.sprite != null);
    }

    [Fact]
    public void StartingARunPaysCountsDownAndLaunches() {
        Run("click Play", "wait 1.2");
        Assert.Equal((800, "3"), (Save.Coins, Text("warmupText")));
        Run("wait 0.5");
        Assert.Equal("2", Text("warmupText"));
        Run("wait 1");
        Assert.Equal((4, 1, false), (Count("♪ beep"), Count("♪ shot"), Active("warmupText")));
        Assert.Equal(40, Object.FindObjectOfType<Rigidbody>().velocity.magnitude, 3);
    }

    [Fact]
    public void RidingSteersBrakesAndTheCameraFollows() {
        GameController game = Play();
        LugeController luge = game.lugeController;
        WheelCollider wheel = luge.frontLeftWheel;
        Run("key Horizontal -1", "key Vertical 1", "speed 10", "wait 0.1");
        Assert.Equal((-20f, 0f), (wheel.steerAngle, luge.rearRightWheel.brakeTorque));
        Run("wait 0.2");
        Assert.Equal((15000f, 2f), (luge.rearRightWheel.brakeTorque, luge.GetComponent<AudioSource>().pitch));
        Run("key Vertical 0", "wait 0.1");
        Assert.Equal((0.5f, 70f, 0f), (luge.GetComponent<AudioSource>().pitch, game.mainCamera.fieldOfView, wheel.brakeTorque));
        Assert.Equal(luge.transform.position + new Vector3(0, 2, -6), game.characterPrefab.transform.position);
        Input.touches = [new Touch { phase = TouchPhase.Moved }];
        SystemInfo.supportsAccelerometer = true;
        Input.acceleration = new Vector3(-0.5f, 0, 0);
        Run("wait 0.25");
        Assert.Equal((15000f, -7.5f), (wheel.brakeTorque, wheel.steerAngle));
    }

    [Fact]
    public void ScoreGrowsWithDistanceLevelAndSpeedOnTheTrack() {
        GameController game = Play();
        Assert.Equal(("144", 144 / 170f), (Text("speedText"), Fill("speedFill")));
        Vector3 from = game.avatarController.transform.position;
        float score = game.score;
        game.level = 2;
        Run("wait 1");
        float distance = Vector3.Distance(from, game.avatarController.transform.position);
        Assert.Equal(distance * 2 * (0.0001f * 40 * 40 * 40 + 0.0001f * 40 + 0.2f), game.score - score, 0.1);
        Save.BestScore = 100000;
        Run("wait 0.1");
        Assert.Equal((Mathf.RoundToInt(game.score) + "", game.score / 100000, Color.white), (Text("scoreText"), Fill("scoreFill"), ColorOf("scoreText")));
        Save.BestScore = 10;
        Run("wait 0.1", "ground off");
        score = game.score;
        Run("wait 0.5");
        Assert.Equal((score, 1f, Color.yellow), (game.score, Fill("scoreFill"), ColorOf("scoreText")));
    }

    [Fact]
    public void RingsMoveTheMultiplierAndCoinsAreCounted() {
        GameController game = Play();
        Run(Enumerable.Repeat("hit GreenRing", 10).ToArray());
        Assert.Equal(("X 1", 1f, Color.white), (Text("levelText"), Fill("levelProgressBar"), ColorOf("levelText")));
        Run("hit BlueRing");
        Assert.Equal(("X 2", 0.05f), (Text("levelText"), Fill("levelProgressBar")));
        Run("hit RedRing", "hit Coin", "hit Coin");
        Assert.Equal(("X 1", Color.red, 2, false), (Text("levelText"), ColorOf("levelText"), game.coinHit, Active("Coin")));
        game.level = game.levelLimit - 1;
        Run(Enumerable.Repeat("hit BlueRing", 41).ToArray());
        Assert.Equal((game.levelLimit, Color.yellow), (game.level, ColorOf("levelText")));
    }

    [Fact]
    public void TrackIsAChainOfLitPipesExtendedAtEachEntry() {
        Play();
        Pipe[] pipes = Object.FindObjectsOfType<Pipe>();
        Pipe first = pipes.Single(p => p.transform.position == Vector3.zero);
        Run("hit Pipe");
        Assert.NotEqual(Vector3.zero, first.transform.position);
        Assert.All(pipes, p => Assert.Equal(p.CurveSegmentCount, p.GetComponentsInChildren<PipeItem>().Length));
        Assert.Equal(3, pipes.Count(p => pipes.Any(q => Vector3.Distance(End(q), p.transform.position) < 0.01f)));
        for (int i = 0; i < 40; i++) {
            Run("hit Pipe");
            Assert.InRange(Pipe.bottomDrift, -45, 45);
        }
    }

    static Vector3 End(Pipe pipe) {
        Vector3[] ring = pipe.GetComponent<MeshFilter>().mesh.vertices.Skip(pipe.CurveSegmentCount * pipe.pipeSegmentCount).ToArray();
        return pipe.transform.position + pipe.transform.rotation * (ring.Aggregate((a, b) => a + b) / ring.Length);
    }

    [Fact]
    public void CrashOnTheIceShowsTheRagdollThenGameOver() {
        Run("click Play", "wait 1.2", "crash");
        GameController game = Object.FindObjectOfType<GameController>();
        Assert.False(game.ragdoll.activeSelf);
        Run("wait 1.8", "crash", "wait 2.9");
        Assert.True(game.ragdollCamera.activeInHierarchy && !game.mainCamera.gameObject.activeSelf && !Active("Body") && !Active("scoreUI"));
        Run("wait 0.2");
        Assert.Equal((1, true), (Count("♪ crash"), Active("scoreUI")));
        Run("click buttonRestartGO");
        Assert.True(game.characterPrefab.GetComponent<FollowObject>().enabled && !game.ragdoll.activeSelf);
    }

    [Fact]
    public void RunEndsOffTheTrackOrStopped() {
        GameController game = Play();
        Run("ground off", "wait 3.9");
        Assert.Equal(State.RUNNING, game.currentState);
        Run("wait 0.2");
        Assert.Equal(State.GAMEOVER, game.currentState);
        Restart();
        Run("speed 0.05", "wait 2.9");
        Assert.Equal(State.RUNNING, game.currentState);
        Run("wait 0.2");
        Assert.Equal(State.GAMEOVER, game.currentState);
    }

    [Fact]
    public void GameOverShowsAndSavesTheRecords() {
        GameController game = Play();
        Run("hit Coin", "hit Coin");
        End();
        int score = Mathf.RoundToInt(game.score);
        Assert.Equal((score + "", Mathf.RoundToInt(game.score - game.speedScore) + ""), (Text("finalScoreText"), Text("baseScoreText")));
        Assert.Equal(("144 KM/H", "2 X", "+10"), (Text("maxSpeedText"), Text("coinQtyText"), Text("coinEarnText")));
        Assert.Equal((810, score, 40f, 1), (Save.Coins, Save.BestScore, Save.MaxSpeed, Count("♪ applause")));
        Assert.True(Active("newBestScore") && Active("postScorePopup") && Active("buttonRestartGO"));
        Save.BestScore = 100000;
        End();
        Restart();
        End();
        Assert.Equal((false, false, 100000), (Active("postScorePopup"), Active("newBestScore"), Save.BestScore));
        Save.PostScoreCycle = 5;
        Restart();
        Save.RemoveCoins(Save.Coins - 100);
        End();
        Assert.True(Active("postScorePopup") && Active("buttonCoinGO") && !Active("buttonRestartGO"));
    }

    [Fact]
    public void PauseResumeRestartAndBackToMenu() {
        GameController game = Play();
        Transform luge = game.lugeController.transform;
        Run("click Pause");
        Vector3 at = luge.position;
        Run("wait 1");
        Assert.Equal((at, 0f, State.PAUSE), (luge.position, Time.timeScale, game.currentState));
        Run("click Resume", "wait 0.1");
        Assert.Equal((State.RUNNING, false), (game.currentState, at == luge.position));
        Run("click Pause", "click buttonRestartPause");
        Assert.Equal((600, State.WARMUP, false), (Save.Coins, game.currentState, Active("pausePopUp")));
        Run("click Pause", "click Menu", "wait 1.5");
        Assert.True(Active("Play"));
    }

    [Fact]
    public void ShareAScreenshotWithItsCaption() {
        Play();
        End();
        Run("click Share", "wait 0.05");
        Assert.Equal(Screen.width, Game.Find<Image>("shareImage").sprite.texture.width);
        Run("type shareText Look at this", "click PostShare");
        Assert.Equal(("Look at this", 1), (FB.photos.Single().caption, Count("COINS_SHARE_REWARD")));
    }

    [Fact]
    public void PostTheBestScoreOnceOptedIn() {
        Play();
        End();
        Run("click YesPostScore");
        Assert.Equal(1, Count("POST /me/scores score=" + Save.BestScore + " "));
        Save.PostScoreCycle = 5;
        Save.BestScore = 1;
        Restart();
        Run("wait 1.4");
        End();
        Assert.Equal((false, 1), (Active("postScorePopup") || Save.BestScore == 1, Count("POST /me/scores score=" + Save.BestScore + " ")));
    }

    [Fact]
    public void SavedDataIsEncryptedAndKeptAcrossLaunches() {
        Run("tap Luge", "click Music", "click Play");
        Save.BestScore = 4321;
        string saved = File.ReadAllText(prefs);
        Assert.False(saved.Contains("4321") || saved.Contains("bestscore"));
        Game.Start(prefs);
        Run("wait 1.5");
        Assert.Equal(("1000", "4321", 1, 1), (Text("coins"), Text("bestScore"), Save.Luge, Save.MusicMute));
    }
}
