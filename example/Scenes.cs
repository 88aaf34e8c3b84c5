// Does Unity's part for the start: builds the "Menu" and "Game" scenes (or, for `pong`, the "Pong" scene) in code when
// SceneManager.sceneLoaded names them, with the objects and prefabs their scripts reference. Engine scenes are not
// rebuilt here; art (sprites, clips, materials) is a blank placeholder with a name.
using System;
using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds every object the scripts need in code. BuildAssets makes the shared prefabs once, and the
/// sceneLoaded handler builds the matching scene contents on each load, wiring those prefabs into
/// the new scripts.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// One step length of 1/30 s is used for every EngineLoop.Step here and by the wait verb.
    /// </summary>
    public const float Frame = 1 / 30f;
    /// <summary>
    /// Order matters: index i pairs with carUnlocks[i] in the menu, and the cars prefab array
    /// follows the same order.
    /// </summary>
    public static readonly string[] CarNames = { "Rookie", "Racer", "Beast" };
    /// <summary>
    /// Unlock levels parallel to CarNames: Rookie at 1, Racer at 3, Beast at 5.
    /// </summary>
    static readonly int[] carUnlocks = { 1, 3, 5 };
    /// <summary>
    /// Car assigns the weapon children by position in this list, and the game HUD makes one icon
    /// per entry in the same order, which is also the order of PowerUp.PowerUpTypes.
    /// </summary>
    static readonly string[] guns = { "Rocket", "Uzi", "Sniper", "Pistol", "Ak" };
    /// <summary>
    /// Root of the prefab store. BuildAssets sets it and Notice parents to it, so Notice works only
    /// after BuildAssets has run.
    /// </summary>
    static Transform assets;
    /// <summary>
    /// Prefabs made once by BuildAssets and handed to each freshly built menu or game scene.
    /// </summary>
    static GameObject networkManager, music, facebookEnabler, ads, analytics, upgradePanel, leaderboardTab, uiPlayer, hitMarker, infoText;
    static GameObject[] cars;
    static MainMenu.UpgradeData[] upgrades;

    // Builds the prefabs, then loads "Menu" and runs its first frame.
    public static void Boot()
    {
        // The prefabs must exist before the handler below runs, since BuildMenu and BuildGame read
        // these fields.
        BuildAssets();
        // Subscribing before LoadScene catches the first load. The handler stays for later loads
        // too, so each return to Menu and each start of Game gets a freshly built scene.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == "Menu")
                BuildMenu();
            if (scene.name == "Game")
                BuildGame();
        };
        SceneManager.LoadScene("Menu");
        EngineLoop.Step(Frame);
    }

    // The Pong of the scripts Ball and Player: the host's player is a racket right of the centre; the "Pong" scene holds
    // the ball at the centre and the other side's racket, standing as a second player's would.
    public static void BootPong()
    {
        // This manager is a plain NetworkManager at the scene root, outside any store.
        NetworkManager manager = Obj("NetworkManager", null).AddComponent<NetworkManager>();
        // The player prefab sits in an inactive store, so it has no behaviour of its own; the
        // host's spawned player is a racket at (10, -1).
        manager.playerPrefab = Racket(Store("Prefabs"), new Vector3(10, -1));
        manager.onlineScene = "Pong";
        // The handler checks no scene name, so it adds a ball and a left racket on every scene
        // load from then on.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            // The ball stays at the origin, midway between the rackets at x = 10 and x = -10.
            Obj("Ball", null, typeof(NetworkIdentity), typeof(Rigidbody2D), typeof(Collider2D), typeof(Ball));
            Racket(null, new Vector3(-10, 0));
        };
        // StartHost runs server and client in this process. With onlineScene set it loads "Pong",
        // which fires the handler above.
        manager.StartHost();
        EngineLoop.Step(Frame);
    }

    static GameObject Racket(Transform parent, Vector3 position)
    {
        GameObject racket = Obj("Racket", parent, typeof(NetworkIdentity), typeof(Rigidbody2D), typeof(Collider2D), typeof(Player));
        racket.transform.position = position;
        // Scaling y by 4 makes the racket four units tall and one wide.
        racket.transform.localScale = new Vector3(1, 4, 1);
        return racket;
    }

    static GameObject Obj(string name, Transform parent, params Type[] types)
    {
        // The constructor adds the listed components in order; with a null parent the object stays
        // at the scene root.
        GameObject go = new GameObject(name, types);
        if (parent)
            go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Giving RectTransform as a component type makes the object a UI object before the requested
    /// component is added.
    /// </summary>
    static T UI<T>(string name, Transform parent) where T : Component => Obj(name, parent, typeof(RectTransform)).AddComponent<T>();
    static RectTransform Panel(string name, Transform parent) => (RectTransform)Obj(name, parent, typeof(RectTransform)).transform;
    /// <summary>
    /// Art is an empty object of the requested type with only a name, which Print reports as a
    /// sprite name.
    /// </summary>
    static T Asset<T>(string name) where T : Object, new() => new T { name = name };

    static Text Label(string name, Transform parent, string text = "")
    {
        // The default text is empty, which Print leaves out until a script writes something.
        Text label = UI<Text>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// Deactivating the object while returning the component lets a hidden part be made and
    /// assigned in one expression.
    /// </summary>
    static T Hidden<T>(T component) where T : Component
    {
        component.gameObject.SetActive(false);
        return component;
    }

    static GameObject Notice(string name, string text)
    {
        // Notifier destroys its object lifeTime seconds after Start. Under the inactive store the
        // prefab never starts, so only copies expire.
        Notifier notice = UI<Notifier>(name, assets);
        notice.label = Label("NoticeText", notice.transform, text);
        return notice.gameObject;
    }

    // Prefabs live under an inactive object kept across scenes, as assets do.
    static Transform Store(string name)
    {
        // The store is created at the root, which DontDestroyOnLoad requires.
        Transform store = Obj(name, null).transform;
        // Children of an inactive object get no Awake, Start or Update, so prefabs kept here do
        // nothing until copied out.
        store.gameObject.SetActive(false);
        Object.DontDestroyOnLoad(store);
        return store;
    }

    static void BuildAssets()
    {
        // Every prefab below is parented under this store.
        assets = Store("Assets");

        CustomNetworkManager cnm = Obj("NetworkManager", assets).AddComponent<CustomNetworkManager>();
        // The player prefab is a networked object with PlayerObjectNetwork and nothing else.
        cnm.playerPrefab = Obj("Player", assets, typeof(NetworkIdentity), typeof(PlayerObjectNetwork));
        // Hosting loads "Game"; leaving loads "Menu", the scene
        // CustomNetworkManager.DisconnectTheScene returns to.
        cnm.onlineScene = "Game";
        cnm.offlineScene = "Menu";
        networkManager = cnm.gameObject;
        music = Obj("Music", assets, typeof(AudioSource));
        music.tag = "Music";
        facebookEnabler = Obj("FacebookEnabler", assets, typeof(FacebookEnabler));
        ADDisplay display = Obj("Ads", assets).AddComponent<ADDisplay>();
        display.appId = "game-app";
        display.bannerPlacementID = "banner-unit";
        display.interstitialPlacementID = "interstitial-unit";
        display.rewardPlacementID = "reward-unit";
        display.gameObject.AddComponent<ADRemover>().removeAdsID = "remove_ads";
        ads = display.gameObject;
        analytics = Obj("GameAnalytics", assets, typeof(GameAnalyticsSDK.GameAnalytics));

        // The upgrade card prefab holds an icon, a lock icon with the "Lock" sprite, and a text
        // for the unlock condition.
        UpgradeSelector panel = UI<UpgradeSelector>("UpgradePanel", assets);
        panel.icon = UI<Image>("Icon", panel.transform);
        panel.lockIcon = UI<Image>("Lock", panel.transform);
        panel.lockIcon.sprite = Asset<Sprite>("Lock");
        panel.unlockText = Label("UnlockText", panel.transform);
        upgradePanel = panel.gameObject;
        // Three upgrades: the skidmark (whose upgrade is an empty object) at level 1, then red
        // neon at 1 and blue neon at 4.
        upgrades = new[] { new MainMenu.UpgradeData { upgrade = Obj("Skidmark", assets), icon = Asset<Sprite>("Skidmark"), upgradetype = MainMenu.UpgradeTypes.skidmark, unlocksAt = 1 },
            Neon("Red neon", 1), Neon("Blue neon", 4) };

        // One car prefab per name, in CarNames order; MatchManager draws bots at random from this
        // array.
        cars = CarNames.Select(Car).ToArray();
        // The leaderboard row prefab has four labels and a background image.
        LeaderboardTab tab = UI<LeaderboardTab>("Row", assets);
        tab.pos = Label("Pos", tab.transform);
        tab.name = Label("Name", tab.transform);
        tab.kills = Label("Kills", tab.transform);
        tab.deaths = Label("Deaths", tab.transform);
        tab.bg = tab.gameObject.AddComponent<Image>();
        leaderboardTab = tab.gameObject;
        uiPlayer = Obj("UISound", assets, typeof(AudioSource));
        hitMarker = UI<HitMarker>("HitMarker", assets).gameObject;
        // Info line prefab: a combo display label plus a Notifier that removes each copy 5 seconds
        // after it starts.
        XPComboDisplay info = UI<XPComboDisplay>("Info", assets);
        info.label = Label("InfoText", info.transform);
        info.gameObject.AddComponent<Notifier>().lifeTime = 5;
        infoText = info.gameObject;
    }

    /// <summary>
    /// A neon upgrade uses one name for both its material and its icon sprite.
    /// </summary>
    static MainMenu.UpgradeData Neon(string name, int unlocksAt) => new MainMenu.UpgradeData
    {
        neonUpgrade = Asset<Material>(name), icon = Asset<Sprite>(name), upgradetype = MainMenu.UpgradeTypes.neon, unlocksAt = unlocksAt
    };

    static GameObject Car(string name)
    {
        GameObject car = Obj(name, assets, typeof(NetworkIdentity), typeof(Rigidbody));
        CarControllerMobile controller = car.AddComponent<CarControllerMobile>();
        WeaponManager weapons = car.AddComponent<WeaponManager>();
        // The five weapon children start hidden, one per entry of guns, so a weapon shows only
        // when CmdAssignWeapon turns it on.
        WeaponController[] held = guns.Select(g => Hidden(Obj(g, car.transform).AddComponent<WeaponController>())).ToArray();
        weapons.rocket = held[0];
        weapons.uzi = held[1];
        weapons.sniper = held[2];
        weapons.pistol = held[3];
        weapons.ak = held[4];
        // The header text matches CarControllerMobile's default car name.
        controller.nameHeader = Label("Header", car.transform, "Bot - Car");
        // The neon projector starts hidden; UpdateAttachments shows it for any neon index other
        // than 0.
        controller.neonProjector = Hidden(Obj("Neon", car.transform).AddComponent<Projector>());
        return car;
    }

    /// <summary>
    /// Menu objects are created at the scene root, so the next scene load removes them and the next
    /// Menu load builds them again.
    /// </summary>
    static void BuildMenu()
    {
        Transform canvas = Panel("Canvas", null);
        MainMenu menu = Obj("MainMenu", null).AddComponent<MainMenu>();
        // The car is shown and spawned at the same stage transform.
        menu.target = menu.carSpawn = Obj("CarStage", null).transform;
        menu.camBed = Obj("MenuCamera", null, typeof(Camera)).transform;
        menu.camBed.position = new Vector3(0, 2, -5);
        // Each menu car is an empty object named after the car, unlocking at the level with the
        // same index in carUnlocks: 1, 3 and 5.
        menu.carTypes = CarNames.Select((n, i) => new MainMenu.CarType { car = Obj(n, null).transform, carName = n, projectorplacementOffset = 0.5f, unlocksAt = carUnlocks[i] }).ToArray();
        menu.carNameText = Label("CarName", canvas);
        menu.selectedText = Label("Selected", canvas, "SELECTED");
        menu.unlockStatus = Label("UnlockStatus", canvas);
        menu.lockIcon = UI<Image>("Lock", canvas);
        menu.lockIcon.sprite = Asset<Sprite>("Lock");
        menu.levelText = Label("Level", canvas);
        menu.levelProgress = UI<Image>("LevelProgress", canvas);
        menu.nameField = UI<InputField>("NameField", canvas);
        menu.nameDisplay = Label("Name", canvas);
        menu.customMatchBotNumberText = Label("Bots", canvas);
        menu.volumeSlider = UI<Slider>("Volume", canvas);
        menu.controlStatusText = Label("ControlHint", canvas);
        menu.skidmarkDisplay = UI<Image>("SkidmarkShown", canvas);
        menu.neonDisplay = UI<Image>("NeonShown", Panel("NeonSlot", canvas));
        menu.upgradeHolder = Panel("Upgrades", canvas);
        menu.upgradeSelectionPanel = upgradePanel;
        // ToArray gives the menu its own array, so replacing entries there leaves the shared
        // upgrades list alone.
        menu.upgrades = upgrades.ToArray();
        menu.shinePivot = Panel("Shine", canvas);
        menu.UIPlayer = Obj("UISound", null).AddComponent<AudioSource>();
        menu.carPlayer = Obj("CarSound", null).AddComponent<AudioSource>();
        menu.carPlayer.clip = Asset<AudioClip>("Engine");
        menu.neonProjector = Obj("NeonProjector", null, typeof(Projector));
        menu.networkManagerPrefab = networkManager;
        menu.musicPrefab = music;
        menu.facebookEnablerPrefab = facebookEnabler;
        menu.UnityAdsPrefab = ads;
        menu.GAPrefab = analytics;
        // The loading panel holds the icon, cancel button and status text that
        // CustomNetworkManager.QuickJoin takes as arguments. It starts hidden.
        menu.gameLoadingPanel = Panel("Loading", canvas).gameObject;
        menu.loadingIcon = Panel("LoadingIcon", menu.gameLoadingPanel.transform);
        menu.cancelBTN = UI<Button>("Cancel", menu.gameLoadingPanel.transform);
        menu.newGameStatus = Label("Status", menu.gameLoadingPanel.transform);
        menu.gameLoadingPanel.SetActive(false);
        menu.adToggle = UI<Toggle>("AdToggle", canvas);
        menu.privacyURL = "https://example.org/privacy";
        // The privacy panel and its notice start hidden.
        menu.privacyObject = Panel("Privacy", canvas).gameObject;
        Label("PrivacyNotice", menu.privacyObject.transform, "Ads may use your data; untick to see only non-personalised ads.");
        menu.privacyObject.SetActive(false);
    }

    /// <summary>
    /// Places count empty points evenly on a circle of the given radius around the origin, at
    /// height 0.5. The first is on +z and each next one is turned a further 360/count degrees about
    /// y: with 8 points at radius 25, point 2 is turned 90° and lands at (25, 0.5, 0).
    /// </summary>
    static Transform[] Ring(string name, int count, float radius) => Enumerable.Range(0, count).Select(i =>
    {
        Transform spot = Obj(name + " " + i, null).transform;
        spot.position = Quaternion.Euler(0, i * 360f / count, 0) * new Vector3(0, 0.5f, radius);
        return spot;
    }).ToArray();

    /// <summary>
    /// Only distance, height and field of view differ between modes; every mode shares the same
    /// damping values.
    /// </summary>
    static CameraController.camPara Mode(float distance, float height, float fov) => new CameraController.camPara
    {
        distance = distance, height = height, heightDamping = 2, rotationDamping = 3, fov = fov
    };

    static void BuildGame()
    {
        // Game objects are built at the root like the menu's, so each Game load gets a new set.
        Transform canvas = Panel("HUD", null);
        MatchManager man = Obj("Match", null, typeof(NetworkIdentity)).AddComponent<MatchManager>();
        // The match clock starts from this many seconds when the server starts.
        man.length = 60;
        man.carTypes = cars;
        man.leaderBoardTab = leaderboardTab;
        man.leaderboad = Panel("Leaderboard", canvas).gameObject;
        // The radar objects follow the player's car in x and z once passed to
        // CarControllerMobile.SetRadars.
        man.radarView = Obj("RadarView", null).transform;
        man.radarTarget = Obj("RadarTarget", null).transform;
        // 17 spawn points on a 40-unit circle, about 21.2° apart. VacantSpawnSpot hands them out
        // in turn, so the 18th car reuses the first.
        man.spawnPoints = Ring("Spawn", 17, 40);
        // 8 AI waypoints on a 25-unit circle, 45° apart.
        man.targets = Ring("Waypoint", 8, 25);

        HudController hud = canvas.gameObject.AddComponent<HudController>();
        hud.health = UI<Image>("Health", canvas);
        hud.healthBlinker = hud.health.gameObject.AddComponent<Blinker>();
        hud.clock = UI<Image>("Clock", canvas);
        hud.timeBlinker = Hidden(UI<Blinker>("Timer", canvas));
        hud.timeText = Label("TimeLeft", canvas);
        hud.startDisconnectBlinker = Hidden(UI<Blinker>("Disconnecting", canvas));
        hud.progressHolder = Panel("Progress", canvas).gameObject;
        hud.levelBar = UI<Image>("LevelBar", hud.progressHolder.transform);
        hud.currentLevelText = Label("LevelText", hud.progressHolder.transform);
        // One blinking icon per gun, named like "RocketIcon", in the order of guns.
        hud.gunBlinker = guns.Select(g =>
        {
            Blinker icon = UI<Blinker>(g + "Icon", canvas);
            icon.gameObject.AddComponent<Image>().sprite = Asset<Sprite>(g);
            return icon;
        }).ToArray();
        hud.xpDisplay = UI<XPComboDisplay>("ComboXP", canvas);
        hud.xpDisplay.label = Label("ComboText", hud.xpDisplay.transform);
        hud.xpDisplay.gameObject.AddComponent<CanvasGroup>();
        hud.comboTexts = new[] { "Double Kill", "Triple Kill", "Rampage" };
        // Each combo sound is named after its combo text, one per combo.
        hud.comboSounds = hud.comboTexts.Select(t => Asset<AudioClip>(t)).ToArray();
        hud.comboSRC = Obj("ComboSound", canvas).AddComponent<AudioSource>();
        // One notice prefab serves the power notice, the power-up notice and the combo splash
        // alike.
        hud.powerNotifier = hud.powerNotifierPowerUp = hud.comboSplash = Notice("Notice", "");
        hud.powerNotifierLevelUp = Notice("LevelUp", "Level up!");
        hud.playerWonNotfier = Notice("Winner", "You won!");
        hud.hitMark = hitMarker;
        hud.UIPlayer = uiPlayer;
        hud.killSFX = Asset<AudioClip>("Kill");
        hud.levelSFX = Asset<AudioClip>("LevelUp");
        hud.takeDamage = Asset<AudioClip>("Hit");
        hud.victory = Asset<AudioClip>("Victory");
        hud.lost = Asset<AudioClip>("Lost");
        hud.tick = Asset<AudioClip>("Tick");
        hud.lastBox = Panel("LastBox", canvas).gameObject;
        hud.lastText = Label("Finish", hud.lastBox.transform);
        hud.hostDisconnectionText = Label("HostLeft", hud.lastBox.transform, "The host left the game");
        hud.lastBox.SetActive(false);
        hud.pauseMenu = Panel("Results", canvas).gameObject;
        hud.continueBTN = UI<Button>("Continue", hud.pauseMenu.transform);
        hud.continueText = Label("NextGame", hud.pauseMenu.transform);
        hud.pauseMenu.SetActive(false);

        JoyStick stick = UI<JoyStick>("JoyStick", canvas);
        stick.gameObject.AddComponent<Image>();
        RectTransform area = (RectTransform)stick.transform;
        // The joystick area covers the whole screen, and the bottom-left pivot puts its corner at
        // the screen origin.
        area.sizeDelta = new Vector2(Screen.width, Screen.height);
        area.pivot = Vector2.zero;
        stick.joystickImage = UI<Image>("Knob", stick.transform);
        stick.joyBox = Panel("JoyBox", canvas).gameObject;
        stick.accBox = Panel("TiltPedals", canvas).gameObject;
        stick.steerWheelController = UI<SteerWheel>("SteerWheel", canvas);
        // The wheel's centre is screen point (300, 300), from which SteerWheel measures pointer
        // angles; "touch SteerWheel 300 400" is straight above it.
        stick.steerWheelController.transform.position = new Vector3(300, 300, 0);

        CameraController cam = Obj("FollowCamera", null).AddComponent<CameraController>();
        cam.childCam = Obj("Camera", cam.transform, typeof(Camera)).transform;
        cam.borderModel = Obj("Border", null).AddComponent<MeshRenderer>();
        cam.borderModel.material = Asset<Material>("Border");
        cam.borderModel.transform.localScale = new Vector3(200, 1, 200);
        // A mask with only bit 9 set, selecting layer 9 alone.
        cam.camCollision = 1 << 9;
        cam.thingsNormal = Asset<Material>("Solid");
        cam.thingsFaded = Asset<Material>("Faded");
        // Three camera modes, each further back, higher and wider than the one before.
        cam.cameraParameters = new[] { Mode(6, 3, 60), Mode(9, 4, 70), Mode(12, 6, 75) };
        cam.offset = new Vector3(0, 25, -15);

        InfoController feed = Obj("InfoFeed", null).AddComponent<InfoController>();
        feed.textInfo = infoText;
        feed.contentHolder = Panel("Feed", canvas);
        feed.killedWords = new[] { "wrecked", "smashed", "crushed" };
        // The FPS counter sits on its own root object.
        Obj("FPS", null, typeof(HUDFPS));
    }
}
