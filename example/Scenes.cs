// The scenes the engine would load from its files, built in code with the objects, inspector values
// and prefabs that the scripts' public fields ask for: "Logo" (0), "Menu" (1) and "Level_1" (2).
// Sprites are placeholders: only a size.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes {

    /// <summary>
    /// Each layer is used as a one-bit mask, 1 &lt;&lt; layer, which Physics2D tests against a
    /// collider's layer, so GroundLayer 8 gives 256; objects given no layer, such as the rubbish,
    /// stay on layer 0.
    /// </summary>
    const int GroundLayer = 8, PlayerLayer = 9, CollectableLayer = 10, HazardLayer = 11, BoosterLayer = 12;

    // Registers the scenes in build order and loads the first, as the engine does at start.
    public static void Start() {
        // Host.Reset comes first because it also empties the scene registry, so any scene
        // registered before it would be lost.
        Host.Reset();
        SceneManager.Register("Logo", Logo);
        SceneManager.Register("Menu", Menu);
        SceneManager.Register("Level_1", Level);
        // The Register order gives the build indices, with Logo 0, Menu 1 and Level_1 2. LoadScene
        // only marks index 0 as pending, and the Frame call builds the scene and then wakes,
        // starts and updates its behaviours, so the first printed screen is the Logo.
        SceneManager.LoadScene(0);
        Host.Frame();
    }

    static void Logo() {
        new GameObject("LogoScreen").AddComponent<LogoScreen>();
        Ui("logo", Canvas()).AddComponent<Image>();
    }

    static void Menu() {
        // GameController, AudioManager and IAPManager keep themselves across loads in Awake, so
        // when the menu is built again the new copies destroy themselves and the first ones stay.
        GameController game = new GameObject("GameController").AddComponent<GameController>();
        game.roundsDontShowAD = 2;
        game.adCooldown = new Cooldown { duration = 90 };
        // Built as a prefab, so it stays out of the scene until ShowMovingTextOnScreen
        // instantiates a copy under the canvas.
        game.movingTextPrefab = new GameObject("MovingText", true);
        game.movingTextPrefab.AddComponent<RectTransform>();
        game.movingTextPrefab.AddComponent<Text>();
        game.movingTextPrefab.AddComponent<MovingText>();
        string[] sounds = { "MenuTheme", "Theme", "CoinCollect", "PlayerDeath", "PlayerHurt", "PlayerLand", "PlayerJump" };
        // Only names ending in Theme loop (MenuTheme and Theme), and the other five play once.
        // Each Sound gets its AudioSource when AudioManager wakes.
        new GameObject("AudioManager").AddComponent<AudioManager>().sounds = sounds.Select(s => new Sound { name = s, loop = s.EndsWith("Theme") }).ToArray();
        new GameObject("IAPManager").AddComponent<IAPManager>();
        new GameObject("OneSignal").AddComponent<OneSignalInitialization>();
        new GameObject("Camera").AddComponent<Camera>();

        Transform canvas = Canvas();
        GameObject mainMenu = Ui("MainMenu", canvas);
        MainMenu menu = mainMenu.AddComponent<MainMenu>();
        menu.coins = Label("coins", mainMenu.transform, "");
        menu.distanceRecord = Label("record", mainMenu.transform, "");
        // While the panel is inactive, so is everything under it: its button is neither listed nor
        // clickable, and its UnityAdsButton is not woken until the panel is first shown.
        GameObject panel = Ui("RewardedAdPanel", canvas);
        panel.SetActive(false);
        UnityAdsButton watch = Button("watch", panel.transform, null).gameObject.AddComponent<UnityAdsButton>();
        watch.coins = menu.coins;
        watch.rewardAmount = 50;
        watch.mainMenu = menu;
        watch.rewarderADAcceptation = panel;
        Button("play", mainMenu.transform, menu.PlayGame);
        menu.freeCoinsButton = Button("freecoins", mainMenu.transform, () => {
            panel.SetActive(true);
            mainMenu.SetActive(false);
        }).gameObject;
        // IAPManager.instance is read at click time rather than now, because it is set in Awake,
        // which runs only after this build, at the frame's Begin.
        menu.buyADFreeButton = Button("adfree", mainMenu.transform, () => IAPManager.instance.BuyAdFree()).gameObject;
        Button("quit", mainMenu.transform, menu.QuitGame);
    }

    static void Level() {
        // CameraController reads the Camera added just before it. With size 5, aspect 16/9, x 0
        // and margin 1, the outer points come to about 9.9 and -9.9, which also bound the sprites
        // the start program lists.
        new GameObject("Camera").AddComponent<Camera>().gameObject.AddComponent<CameraController>();
        // The ground is 40 wide and 1 high at y -1, so its top is at -0.5 and it spans x -20 to
        // 20.
        Sprite("Ground", 0, -1, 40, 1, GroundLayer, false, false);

        // The player is 2 high at y 0.5, so its bottom starts exactly on the ground's top at -0.5,
        // and on the first frame the physics lands it back there after gravity moves it down.
        GameObject player = Sprite("Player", -4, 0.5f, 1, 2, PlayerLayer, false, false);
        player.tag = "Player";
        player.AddComponent<Rigidbody2D>().gravityScale = 2;
        player.AddComponent<Animator>();
        Player playerScript = player.AddComponent<Player>();
        playerScript.jumpForce = 450;
        playerScript.maxSpeed = 4;
        playerScript.groundMask = 1 << GroundLayer;
        // Both checks sit 1 below the player's centre, on its bottom edge, 0.3 to each side. At
        // the start they are at (-4.3, -0.5) and (-3.7, -0.5), on the ground's top.
        playerScript.groundCheck = new[] { GroundCheck(player, -0.3f), GroundCheck(player, 0.3f) };

        GameObject rubbishSpawner = new GameObject("RubbishSpawner");
        rubbishSpawner.transform.position = new Vector3(2, -0.3f);
        rubbishSpawner.AddComponent<RubbishSpawner>().rubbish = new[] { "Can", "Bottle", "Tyre" }.Select(n => Sprite(n, 0, 0, 0.4f, 0.4f, 0, true, true)).ToArray();

        LevelController level = new GameObject("LevelController").AddComponent<LevelController>();
        level.player = player;
        level.groundLayer = 1 << GroundLayer;
        // Only this coin has a Rigidbody2D, so gravity moves its copies each frame, while the
        // kinematic coin and the gem stay where they are placed.
        level.coinDynamic = Sprite("Coin", 0, 0, 0.5f, 0.5f, CollectableLayer, true, true);
        level.coinDynamic.AddComponent<Rigidbody2D>();
        level.coinKinematic = Sprite("Coin", 0, 0, 0.5f, 0.5f, CollectableLayer, true, true);
        level.gemKinematic = Sprite("Gem", 0, 0, 0.5f, 0.5f, CollectableLayer, true, true);
        // Mace and Saw are built the same way, with the same Mace script, and differ only in name.
        level.macePrefab = Hazard("Mace");
        level.sawPrefab = Hazard("Saw");
        level.timePlayerInvulnerableSinceLastDmg = 1.5f;
        level.boostersPickable = new[] { Sprite("Booster", 8, 2, 0.8f, 0.8f, BoosterLayer, true, true) };
        level.timeFirstBoosterMin = 10;
        level.timeFirstBoosterMax = 25;
        level.boosterCooldownMin = 20;
        level.boosterCooldownMax = 40;
        level.boosterActiveBaseTime = 10;
        level.isCoinsSpawnsOnFirstFloor = true;
        level.coinsOnFirstFloorSpawnRepeatRate = 4;
        level.coinsOnFirstFloorAmountInOnePack = 5;
        level.chanceGemInsteadOfCoinOnFirstFloor = 10;
        level.coinsOnSecondFloorAmountInOnePack = 3;
        level.chanceGemInsteadOfCoinOnSecondFloor = 10;

        Transform canvas = Canvas();
        level.distanceText = Label("distance", canvas, "0");
        level.coinText = Label("coins", canvas, "0");
        level.hearts = new[] { 1, 2, 3 }.Select(i => Ui("heart", canvas).AddComponent<Image>()).ToArray();
        GameObject pauseMenuObject = Ui("PauseMenu", canvas);
        PauseMenu pauseMenu = pauseMenuObject.AddComponent<PauseMenu>();
        level.pauseButton = pauseMenu.pauseButton = Button("pause", canvas, pauseMenu.Pause).gameObject;
        level.tapButton = Button("tap", canvas, playerScript.Jump).gameObject;
        Button("resume", pauseMenuObject.transform, pauseMenu.Resume);
        // Two buttons are named menu, here and under the game over menu. The start program clicks
        // the first shown, interactable one, so which one runs depends on which menu is active.
        Button("menu", pauseMenuObject.transform, level.LoadMenu);
        // The menu is deactivated only after its buttons are added. Its PauseMenu is not woken or
        // started until the menu is first shown, because the host wakes behaviours only on active
        // objects.
        pauseMenuObject.SetActive(false);
        level.gameOverMenu = Ui("GameOverMenu", canvas);
        level.gameOverMenu.SetActive(false);
        level.gameOverCoinText = Label("coins", level.gameOverMenu.transform, "0");
        Button("restart", level.gameOverMenu.transform, level.Restart);
        Button("menu", level.gameOverMenu.transform, level.LoadMenu);
    }

    static GameObject Sprite(string name, float x, float y, float width, float height, int layer, bool trigger, bool prefab) {
        // With prefab true the object stays out of the scene until it is instantiated. The
        // collider always matches the sprite's size.
        GameObject g = new GameObject(name, prefab) { layer = layer };
        g.transform.position = new Vector3(x, y);
        g.AddComponent<SpriteRenderer>().size = new Vector2(width, height);
        BoxCollider2D box = g.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return g;
    }

    static GameObject Hazard(string name) {
        GameObject hazard = Sprite(name, 0, 0, 1, 1, HazardLayer, false, true);
        Mace mace = hazard.AddComponent<Mace>();
        mace.groundLayerMask = 1 << GroundLayer;
        mace.collectableLayerMask = 1 << CollectableLayer;
        mace.boosterLayerMask = 1 << BoosterLayer;
        return hazard;
    }

    static Transform GroundCheck(GameObject player, float x) {
        Transform check = new GameObject("GroundCheck").transform;
        // With worldPositionStays false the local position is kept and then set just below, so the
        // check follows the player at a fixed offset.
        check.SetParent(player.transform, false);
        check.localPosition = new Vector3(x, -1);
        return check;
    }

    static Transform Canvas() {
        GameObject canvas = Ui("Canvas", null);
        // The canvas has no parent and a rect 1000 wide. The cast below holds because Ui has
        // replaced its Transform with a RectTransform.
        canvas.AddComponent<Canvas>();
        ((RectTransform)canvas.transform).rect = new Rect { width = 1000 };
        return canvas.transform;
    }

    static GameObject Ui(string name, Transform parent) {
        GameObject g = new GameObject(name);
        // The RectTransform replaces the Transform made by the constructor, so this must come
        // before SetParent; otherwise the parent would list the dropped Transform and the object
        // would look parentless.
        g.AddComponent<RectTransform>();
        g.transform.SetParent(parent, false);
        return g;
    }

    static Text Label(string name, Transform parent, string text) {
        Text label = Ui(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Button Button(string name, Transform parent, Action onClick) {
        Button button = Ui(name, parent).AddComponent<Button>();
        if (onClick != null) {
            button.onClick.AddListener(onClick);
        }
        return button;
    }
}
