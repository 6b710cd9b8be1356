// The start: does Unity's part for IceShot. It builds the three scenes in code as Unity's scene files would,
// runs the frames, routes typed commands to the scenes' buttons, input and physics, and prints what the screen shows.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// The first argument, if given, names the PlayerPrefs file; without one, .iceshot-prefs in the
// user's home folder is used.
Game.Start(args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".iceshot-prefs"));
// Each line read from standard input is one command. The loop ends when ReadLine returns null at
// the end of input, and only then does Engine.Quit run.
for (string line; (line = Console.ReadLine()) != null;) {
    Game.Command(line);
}
Engine.Quit();

public static class Game {
    /// <summary>
    /// These are static, so the Menu and Luge builders hand out the same Material objects. For
    /// example, Materials("Skin", 4) makes Skin0 to Skin3.
    /// </summary>
    static readonly Material[] lugeMaterials = Materials("Luge", 3), skins = Materials("Skin", 4), helmets = Materials("Helmet", 4);

    /// A fresh start of the program, its PlayerPrefs kept in that file: loads the Loading scene.
    public static void Start(string prefsFile) {
        // The engine, the Facebook graph and the prefs are reset before any scene is loaded.
        // Friends, posted photos and the player's score from an earlier Start in the same process
        // are cleared.
        Engine.Reset();
        FB.Reset();
        PlayerPrefs.Load(prefsFile);
        // LoadingManager keeps these as statics, which outlive scenes and earlier Starts. Clearing
        // previousScene and pointing nextScene at MENU makes this run begin like a fresh launch.
        LoadingManager.previousScene = null;
        LoadingManager.nextScene = LoadingManager.MENU;
        // Each scene name maps to the builder method below. The map is filled before
        // LoadScene("Loading") is called, so that name already has its builder.
        SceneManager.scenes["Loading"] = Loading;
        SceneManager.scenes["Menu"] = Menu;
        SceneManager.scenes["Luge"] = Luge;
        SceneManager.LoadScene("Loading");
        Engine.Frame();
    }

    public static void Command(string line) {
        // Text after a '#' is a comment. At most three words are split off, so the third keeps its
        // inner spaces: "type name Ice Queen # hi" gives type, name and Ice Queen.
        string[] w = line.Split('#')[0].Split(' ', 3, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (w.Length == 0) return;
        // ElementAtOrDefault yields null for a missing second or third word, and the guards and
        // Number treat null as absent.
        string arg = w.ElementAtOrDefault(1), rest = w.ElementAtOrDefault(2);
        // The luge is looked up once per command. Outside the Luge scene it is null, so every case
        // guarded by "when luge" is skipped and the line falls to default.
        LugeController luge = Object.FindObjectOfType<LugeController>();
        switch (w[0]) {
            // A case whose when clause fails goes on to later matches and then to default, so
            // "wait abc" prints the unknown-command message.
            case "wait" when Number(arg, out float seconds):
                Engine.Run(seconds);
                break;
            case "click" when Find<Button>(arg) is { } button:
                button.onClick.Invoke();
                break;
            // This case is reached when Find returns null. FindObjectsOfType skips inactive
            // objects, so a button on a hidden popup counts as not active.
            case "click":
                Console.WriteLine(arg + " is no active button: it can't be clicked");
                break;
            case "type" when Find<Text>(arg) is { } text:
                // rest is null when no third word follows, so "type name" sets the text to null.
                text.text = rest;
                break;
            case "key" when Number(rest, out float value):
                // For example, "key Horizontal -1" stores -1 under Horizontal. Nothing in Command
                // resets it; only another key command changes it.
                Input.axes[arg] = value;
                break;
            case "tap" when Find<Transform>(arg) is { } target:
                // The target's world position is turned into screen coordinates through the main
                // camera. The button is held down for exactly one Engine.Frame and then released,
                // which gives a single press.
                Input.mousePosition = Camera.main.WorldToScreenPoint(target.position);
                Input.mouseButtonDown = true;
                Engine.Frame();
                Input.mouseButtonDown = false;
                break;
            case "hit" when luge:
                // A new trigger object carries the command's word as both name and tag and is sent
                // to the rider. The rider's OnTriggerEnter acts on BlueRing, GreenRing, RedRing,
                // Coin or Pipe, and any other tag does nothing there.
                var trigger = new GameObject(arg) { tag = arg }.AddComponent<Collider>();
                trigger.isTrigger = true;
                Engine.Send("OnTriggerEnter", trigger, luge.avatarController.gameObject);
                break;
            case "crash" when luge:
                // The Collision carries no data. AvatarController ignores what was hit and acts
                // only while the game state is RUNNING.
                Engine.Send("OnCollisionEnter", new Collision(), luge.avatarController.gameObject);
                break;
            case "ground" when luge:
                foreach (WheelCollider wheel in luge.GetComponentsInChildren<WheelCollider>()) {
                    // "ground on" grounds every wheel under the luge; any other word, or none,
                    // lifts them all.
                    wheel.isGrounded = arg == "on";
                }
                break;
            case "speed" when luge && Number(arg, out float speed):
                // The velocity points along the luge's facing, so "speed 20" makes show report 20
                // m/s whatever the luge's rotation.
                luge.GetComponent<Rigidbody>().velocity = luge.transform.forward * speed;
                break;
            case "friend" when arg != null:
                // A friend added without a score has no score in the graph, so FB.API lists them
                // among the invitable friends rather than under /app/scores.
                FB.AddFriend(arg, rest == null ? null : int.Parse(rest));
                break;
            case "background":
                // "background on" sends OnApplicationPause(true); any other word sends false.
                Engine.Send("OnApplicationPause", arg == "on");
                break;
            case "show":
                Show(luge);
                break;
            default:
                Console.WriteLine("unknown command or object: " + line.Trim());
                break;
        }
    }

    /// <summary>
    /// InvariantCulture makes "0.5" parse the same under any locale. Null or unparsable text
    /// returns false and leaves the number at 0.
    /// </summary>
    static bool Number(string text, out float number) => float.TryParse(text, CultureInfo.InvariantCulture, out number);

    /// <summary>
    /// It matches the GameObject's exact name and returns the first such component, or null. A null
    /// result fails the "is { }" patterns in Command.
    /// </summary>
    public static T Find<T>(string name) where T : Component => Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.name == name);

    static void Show(LugeController luge) {
        // Each Text prints as "name: text (color)" and each Image as its fill to at most two
        // decimals, so a fill of 0.5 prints as "fill 0.5".
        Object.FindObjectsOfType<Text>().ToList().ForEach(t => Console.WriteLine($"{t.gameObject.name}: {t.text} ({t.color})"));
        Object.FindObjectsOfType<Image>().ToList().ForEach(i => Console.WriteLine($"{i.gameObject.name}: fill {i.fillAmount:0.##}"));
        Console.WriteLine("buttons: " + string.Join(", ", Object.FindObjectsOfType<Button>().Select(b => b.gameObject.name)));
        Camera camera = Object.FindObjectOfType<Camera>();
        // With no camera, both ?. parts give null, and the line prints blank values instead of
        // throwing.
        Console.WriteLine($"camera: {camera?.gameObject.name}, field of view {camera?.fieldOfView:0.#}");
        if (luge) {
            // Steering and brake are read from the front left wheel only.
            Console.WriteLine($"luge: {luge.GetComponent<Rigidbody>().velocity.magnitude:0.##} m/s, {luge.CountGroundedWheels()} wheels grounded, " +
                $"steering {luge.frontLeftWheel.steerAngle:0.#}, brake {luge.frontLeftWheel.brakeTorque:0}");
        }
    }

    static void Loading() {
        // LoadingManager's fields are private, so Set fills them by reflection. The UI starts
        // inactive and the bar starts at zero fill.
        var manager = Add<LoadingManager>("LoadingManager");
        GameObject ui = Obj("loadingUI", active: false);
        Set(manager, "loadingUI", ui);
        var bar = Add<Image>("loadingProgbar", ui);
        bar.fillAmount = 0;
        Set(manager, "loadingProgbar", bar);
        Set(manager, "loadingText", Add<Text>("loadingText", ui));
    }

    static void Menu() {
        // The camera is tagged MainCamera, so Camera.main, which the tap command uses, finds it in
        // the menu.
        Add<Camera>("Camera", tag: "MainCamera").transform.position = new Vector3(0, 1, -6);
        var coinGUI = Add<CoinGUIController>("CoinGUI");
        var menu = Add<MenuController>("MenuController");
        // This makes Text children named coins, bestScore and maxSpeed and puts each into
        // CoinGUIController's field of the same name. The first two also get a PlayAnim.
        Fill<Text>(coinGUI, coinGUI.gameObject, "coins bestScore maxSpeed");
        coinGUI.coinsAnim = Bump(coinGUI.coins);
        coinGUI.bestScoreAnim = Bump(coinGUI.bestScore);

        // The luge item stands at x = -1.5 with the luge materials and an empty second set. The
        // rider stands at x = 1.5 with skins and helmets.
        var luge = menu.luge = Item("Luge", menu, -1.5f, lugeMaterials, new Material[0]);
        luge.objectRenderer = Model(luge.gameObject, lugeMaterials[0]);
        var rider = menu.avatar = Item("Rider", menu, 1.5f, skins, helmets);
        rider.isAvatar = true;
        rider.maleMaterials = new[] { 0, 2 };
        rider.femaleMaterials = new[] { 1, 3 };
        // Male starts active with Skin0 and Helmet0 and is the rider's objectRenderer. Female
        // starts hidden with Skin1 and Helmet1.
        rider.objectRenderer = Model(rider.male = Obj("Male", rider.gameObject), skins[0], helmets[0]);
        Model(rider.female = Obj("Female", rider.gameObject, active: false), skins[1], helmets[1]);

        // The prefab lines sit under an inactive parent, so they are not among the scene's active
        // objects. MenuController copies them into the two content transforms.
        GameObject prefabs = Obj("Prefabs", active: false);
        menu.leaderboardLinePrefab = Line<LeaderboardLine>(prefabs, "name score");
        menu.inviteLinePrefab = Line<InviteLine>(prefabs, "name");
        menu.leaderboardContent = Obj("Leaderboard").transform;
        menu.inviteContent = Obj("Invites").transform;

        // These root-level buttons are bound straight to the controllers' methods, which the click
        // command invokes.
        Button("Play", null, menu.Play);
        Button("AddCoins", null, coinGUI.AddCoins);
        Button("Music", null, menu.ToggleMusic);
        Button("Facebook", null, menu.FacebookLogin);
    }

    static void Luge() {
        var gui = Add<GameGUIController>("GameGUI");
        var game = Add<GameController>("GameController");
        GameObject hud = gui.gameObject;
        // The HUD texts and bars are made as children of the GameGUI object, and each is stored in
        // the GameGUIController field of that name.
        Fill<Text>(gui, hud, "levelText levelBoostText scoreText speedText");
        Fill<Image>(gui, hud, "levelProgressBar scoreFill speedFill");
        gui.level = Obj("level", hud);
        gui.level.AddComponent<Animation>();
        gui.warmupPanel = Obj("warmupPanel", hud);
        gui.warmupText = Add<Text>("warmupText", gui.warmupPanel);
        Button("Pause", hud, game.PauseGame);

        // The score panel and the popups start inactive, so their buttons can't be clicked until
        // the game shows them.
        GameObject score = gui.scoreUI = Obj("scoreUI", hud, active: false);
        Fill<Text>(gui, score, "maxSpeedText speedBonusText baseScoreText finalScoreText coinQtyText coinEarnText");
        gui.newBestScore = Add<Text>("newBestScore", score).gameObject;
        gui.newBestSpeed = Add<Text>("newBestSpeed", score).gameObject;
        gui.buttonCoinGO = Button("buttonCoinGO", score, game.GetCoins);
        // Restart from the score panel hides the panel before restarting. Restart from the pause
        // popup hides it through HidePausePopup instead.
        gui.buttonRestartGO = Button("buttonRestartGO", score, () => { score.SetActive(false); game.RestartGame(); });
        Button("Menu", score, game.BackToMenu);
        Button("Share", score, game.FBShare);

        GameObject pause = gui.pausePopUp = Obj("pausePopUp", hud, active: false);
        gui.buttonCoinPause = Button("buttonCoinPause", pause, game.GetCoins);
        gui.buttonRestartPause = Button("buttonRestartPause", pause, () => { gui.HidePausePopup(); game.RestartGame(); });
        Button("Resume", pause, game.ResumeGame);
        Button("Menu", pause, game.BackToMenu);

        GameObject share = gui.sharePopUp = Obj("sharePopUp", hud, active: false);
        gui.shareImage = Add<Image>("shareImage", share);
        gui.shareText = Add<Text>("shareText", share);
        // Posting hides the share popup and hands GameController the shareText component itself,
        // not its string.
        Button("PostShare", share, () => { share.SetActive(false); game.PostShare(gui.shareText); });

        GameObject post = gui.postScorePopup = Obj("postScorePopup", hud, active: false);
        Button("YesPostScore", post, () => { post.SetActive(false); game.YesPostScore(); });
        Button("NoPostScore", post, () => post.SetActive(false));

        var pipes = game.pipeSystem = Add<PipeSystem>("PipeSystem", Obj("World"));
        GameObject prefabs = Obj("Prefabs", active: false);
        // The Pipe prefab carries the MeshFilter and MeshCollider that Pipe's Awake and SetMesh
        // use, a LightPlacer whose item is the Light prefab, and an Entry trigger tagged Pipe.
        // Hitting that trigger makes AvatarController call NextPipe.
        pipes.pipePrefab = Add<Pipe>("Pipe", prefabs);
        pipes.pipePrefab.gameObject.AddComponent<MeshFilter>();
        pipes.pipePrefab.gameObject.AddComponent<MeshCollider>();
        pipes.pipePrefab.gameObject.AddComponent<LightPlacer>().lightPrefab = Add<PipeItem>("Light", prefabs);
        Add<Collider>("Entry", pipes.pipePrefab.gameObject, "Pipe").isTrigger = true;
        pipes.pipeCount = 4;

        var luge = game.lugeController = Add<LugeController>("Luge");
        // The first pipe's centre line starts at the origin with radius 3, so y = -2.5 puts the
        // luge 0.5 above the pipe's bottom.
        luge.transform.position = new Vector3(0, -2.5f, 1);
        luge.gameObject.AddComponent<Rigidbody>().mass = 1000;
        luge.gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = "luge" };
        // These are four WheelCollider children named after LugeController's wheel fields. The
        // ground command sets them and show reads them.
        Fill<WheelCollider>(luge, luge.gameObject, "frontLeftWheel frontRightWheel rearLefttWheel rearRightWheel");
        luge.maxSteeringAngle = 20;
        luge.gameController = game;
        luge.mainBody = Obj("mainBody", luge.gameObject);
        luge.mainBody.AddComponent<Animation>();
        // The luge gets one empty material slot and the rider two. AvatarController.Start fills
        // slots 0 and 1 with skin and helmet, so the rider needs both slots.
        luge.lugeRenderer = Model(luge.mainBody, new Material[1]);
        var materials = luge.materialContainer = luge.gameObject.AddComponent<MaterialContainer>();
        materials.lugeMaterials = lugeMaterials;
        materials.skinMaterials = skins;
        materials.helmetMaterials = helmets;

        var rider = game.avatarController = luge.avatarController = Add<AvatarController>("Rider", luge.gameObject);
        rider.gameObject.AddComponent<Animation>();
        rider.gameController = game;
        rider.materialContainer = materials;
        rider.avatarRenderer = Model(Obj("Body", rider.gameObject), new Material[2]);

        var follow = Add<FollowObject>("CameraRig");
        // The rig follows the luge at the offset (0, 2, -6) and carries the Luge scene's
        // MainCamera.
        follow.targets = new[] { luge.gameObject };
        follow.distance = new Vector3(0, 2, -6);
        game.characterPrefab = follow.gameObject;
        game.mainCamera = Add<Camera>("MainCamera", follow.gameObject, "MainCamera");
        // The ragdoll starts hidden. ActivateRagdollMode moves it to the rider's pose and shows
        // it.
        game.ragdoll = Obj("Ragdoll", active: false);
        game.ragdollCamera = Obj("RagdollCamera", game.ragdoll);
        game.ragdollCamera.AddComponent<Camera>();
        game.gameGUIController = gui;
    }

    static Material[] Materials(string name, int count) => Enumerable.Range(0, count).Select(i => new Material { name = name + i }).ToArray();

    static GameObject Obj(string name, GameObject parent = null, string tag = "Untagged", bool active = true) {
        var go = new GameObject(name) { tag = tag };
        // Passing false for worldPositionStays leaves the child at its parent's origin. A null
        // parent leaves the object at the root.
        go.transform.SetParent(parent?.transform, false);
        go.SetActive(active);
        return go;
    }

    static MenuObject Item(string name, MenuController menu, float x, Material[] skinMaterials, Material[] secondMaterials) {
        var item = Add<MenuObject>(name);
        // Each menu item gets a Collider and sits on the x axis at the given x.
        item.gameObject.AddComponent<Collider>();
        item.transform.position = new Vector3(x, 0, 0);
        item.menuController = menu;
        item.skinMaterials = skinMaterials;
        item.secondMaterials = secondMaterials;
        return item;
    }

    static MeshRenderer Model(GameObject go, params Material[] materials) {
        var model = go.AddComponent<MeshRenderer>();
        model.materials = materials;
        return model;
    }

    static T Line<T>(GameObject prefabs, string texts) where T : Component {
        // The prefab is named after its type. It gets one Text child per name in texts and an
        // Image child named pic, each stored in the field of the same name.
        var line = Add<T>(typeof(T).Name, prefabs);
        Fill<Text>(line, line.gameObject, texts);
        Fill<Image>(line, line.gameObject, "pic");
        return line;
    }

    static T Add<T>(string name, GameObject parent = null, string tag = "Untagged") where T : Component => Obj(name, parent, tag).AddComponent<T>();

    /// A component on a child named as each field, put into that field.
    static void Fill<T>(object target, GameObject parent, string fields) where T : Component {
        // Names are split on single spaces, and each must be a public instance field of target.
        // Otherwise GetField returns null and SetValue throws.
        foreach (string field in fields.Split(' ')) {
            target.GetType().GetField(field).SetValue(target, Add<T>(field, parent));
        }
    }

    /// A serialized private field, as Unity's scene file sets it.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    static GameObject Button(string name, GameObject parent, UnityAction onClick) {
        var button = Add<Button>(name, parent);
        // The GameObject is returned so the Luge builder can keep a button's object in
        // GameGUIController fields.
        button.onClick.AddListener(onClick);
        return button.gameObject;
    }

    static PlayAnim Bump(Text text) {
        // This adds an Animation next to the PlayAnim, on the same text object.
        text.gameObject.AddComponent<Animation>();
        return text.gameObject.AddComponent<PlayAnim>();
    }
}
