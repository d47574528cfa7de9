/*
 * The game's scenes, built in code from the project's own scripts with the fields an editor would
 * set. Art is blank placeholder textures named after their role.
 */
using System.Linq;
using UnityEngine;

public static class Scenes
{
    public const string Music = "Music";
    /// <summary>
    /// Array order is the scene index order set by Register: 0 MainMenu, which Program boots, 1
    /// LevelChoice, 2 to 4 the levels, 5 Credits, 6 End.
    /// </summary>
    static readonly string[] names = { "MainMenu", "LevelChoice", "Level1", "Level2", "Level3", "Credits", "End" };
    /// <summary>
    /// Made once and shared, so every scene's SoundController refers to the same two clip objects.
    /// </summary>
    static readonly AudioClip menuClip = new AudioClip("MenuMusic"), levelClip = new AudioClip("LevelMusic");
    /// <summary>
    /// Set by Common at the start of each scene build and handed to that scene's scripts; it holds
    /// the loader of the latest scene built.
    /// </summary>
    static LevelLoader loader;

    public static void Register()
    {
        // Each name goes in at the same index it has in names, because AddScene only appends and
        // scenes are loaded by index.
        EngineHost.AddScene(names[0], MainMenu);
        EngineHost.AddScene(names[1], LevelChoiceScene);
        // Each level is told its next scene: Level1 leads to Level2, Level2 to Level3, and Level3
        // to End (names[6]), passing over Credits.
        EngineHost.AddScene(names[2], () => Level(0, names[3]));
        EngineHost.AddScene(names[3], () => Level(1, names[4]));
        EngineHost.AddScene(names[4], () => Level(2, names[6]));
        EngineHost.AddScene(names[5], CreditsScene);
        EngineHost.AddScene(names[6], End);
    }

    static Texture2D Art(string name, int width = 128, int height = 64) { return new Texture2D(width, height) { name = name }; }

    static GUISkin Skin(params string[] styles)
    {
        // Each custom style is named after its string and gets a 128×48 background art of that
        // name; Skin("PlayButton", "ExitButton") gives two styles in that order.
        return new GUISkin { name = "Skin", customStyles = styles.Select(s => new GUIStyle(s) { normal = { background = Art(s, 128, 48) } }).ToArray() };
    }

    /// <summary>A GUI element centred on (x, y), both in fractions of its parent.</summary>
    static GUIElem Elem(string texture, float x, float y, float width, float height, GUIElem parent = null)
    {
        GUIElem.VectorLimit none = new GUIElem.VectorLimit { x = new GUIElem.Limit(), y = new GUIElem.Limit() };
        // Centre and size pass through unchanged: Elem("Start", 0.06f, 0.08f, 0.1f, 0.1f) gives
        // anchor (0.06, 0.08) and size (0.1, 0.1).
        return new GUIElem
        {
            texture = Art(texture), vSize = new Vector2(width, height), keepRatio = false, Parent = parent,
            anchorData = new GUIElem.AnchorData { vAnchor = new Vector2(x, y) }, min = none, max = none
        };
    }

    static T Add<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

    /// <summary>Every scene's LevelLoader and music player.</summary>
    static void Common()
    {
        // Common runs first in every scene builder, so loader is this scene's object before the
        // builder passes it on.
        loader = Add<LevelLoader>("LevelLoader");
        loader.loadingScreen = Art("LoadingScreen", 800, 600);
        // The single entry is the name given to the music object two lines below.
        loader.exceptions = new[] { Music };
        SoundController sound = Add<SoundController>(Music);
        // One entry per scene name; indices 2 to 4 get the level clip and the rest the menu clip,
        // e.g. i = 0 MainMenu and i = 6 End get MenuMusic, i = 3 Level2 gets LevelMusic.
        sound.musics = names.Select((n, i) => new SoundController.SoundData { sceneName = n, audio = i >= 2 && i <= 4 ? levelClip : menuClip }).ToArray();
    }

    static void MainMenu()
    {
        Common();
        MainMenuScreen menu = Add<MainMenuScreen>("MainMenu");
        menu.skin = Skin("PlayButton", "ExitButton");
        menu.gameMenuBackground = Art("MenuBackground", 800, 600);
        // x 0.35 with width 0.3 ends at 0.65, so the rectangle sits symmetric about 0.5
        // horizontally.
        menu.contentRect = new Rect(0.35f, 0.4f, 0.3f, 0.4f);
        menu.contentElementWidth = 0.3f;
        menu.space = 0.15f;
        menu.subMenuSceneName = "LevelChoice";
        menu.levelLoader = loader;
    }

    static void LevelChoiceScene()
    {
        Common();
        ScoreManager scores = Add<ScoreManager>("ScoreManager");
        // Only the apple counter element is set here; the player and level index are set just in
        // the level scenes.
        scores.apple = Elem("Apple", 0.5f, 0.05f, 0.04f, 0.05f);
        LevelChoice choice = Add<LevelChoice>("LevelChoice");
        choice.skin = Skin("ButtonExit", "CreditsButton");
        choice.background = Art("LevelChoiceBackground", 800, 600);
        choice.commandBar = Elem("CommandBar", 0.5f, 0.9f, 1f, 0.2f);
        choice.backButton = Elem("Back", 0.1f, 0.5f, 0.15f, 0.6f);
        choice.creditsButton = Elem("Credits", 0.9f, 0.5f, 0.15f, 0.6f);
        // Three buttons centred at x = 0.25 × i, that is 0.25, 0.5 and 0.75, all at y 0.4 and 0.2
        // wide.
        choice.levelButtons = new[] { 1, 2, 3 }.Select(i => Elem("Level" + i + "Button", 0.25f * i, 0.4f, 0.2f, 0.25f)).ToArray();
        // Filled with 1, 2 or 3 the format yields the level scene names names[2] to names[4].
        choice.levelToLoadFormat = "Level{0}";
        choice.scoreManager = scores;
        choice.lockedLevelColor = new Color(0.3f, 0.3f, 0.3f, 1f);
        choice.apple = Elem("Apple", 0.2f, 0.85f, 0.2f, 0.2f);
        choice.vAppleSpace = 0.25f;
        choice.appleFullTex = Art("AppleFull");
        choice.appleEmptyTex = Art("AppleEmpty");
        choice.maxApple = 3;
        choice.levelLoader = loader;
    }

    static void CreditsScene()
    {
        Common();
        Credits credits = Add<Credits>("Credits");
        credits.skin = Skin("BackButton");
        credits.levelLoader = loader;
        credits.background = Art("CreditsBackground", 800, 600);
        credits.backButton = Elem("Back", 0.1f, 0.9f, 0.15f, 0.1f);
        credits.creditsRect = Elem("CreditsRect", 0.5f, 0.45f, 0.6f, 0.6f);
        // Three name elements stacked at y 0.25, 0.5 and 0.75, each 0.8 wide and 0.2 high.
        credits.names = new[] { 1, 2, 3 }.Select(i => Elem("Name" + i, 0.5f, 0.25f * i, 0.8f, 0.2f)).ToArray();
    }

    static void End()
    {
        Common();
        // backScene and nextScene are registered names, LevelChoice and Credits, so End is the way
        // from the last level on to Credits.
        LevelMenu menu = Add<LevelMenu>("LevelMenu");
        menu.buttonSkin = Skin("ExitButton", "RepeatButton", "NextButton");
        menu.background = Art("LevelMenuBackground", 500, 200);
        // These three style names equal the strings given to Skin above, so each has a matching
        // style in buttonSkin.
        menu.exitStyleName = "ExitButton";
        menu.repeatStyleName = "RepeatButton";
        menu.nextStyleName = "NextButton";
        menu.marginX = 10;
        menu.backScene = "LevelChoice";
        menu.nextScene = "Credits";
    }

    static GameObject Box(string name, Transform parent, float x, float y, float width, float height, bool trigger = false)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0);
        // Size comes from the scale, as the BoxCollider keeps its default unit size: width 16 and
        // height 1 make a 16 × 1 box.
        go.transform.localScale = new Vector3(width, height, 1);
        if (parent != null) go.transform.parent = parent;
        go.AddComponent<BoxCollider>().isTrigger = trigger;
        return go;
    }

    static Sprite AddSprite(GameObject go, Camera camera, int frames, int depth = 0)
    {
        go.AddComponent<MeshFilter>();
        Sprite sprite = go.AddComponent<Sprite>();
        sprite.viewer = camera;
        // One 64-pixel-wide cell per frame: 4 frames give a 256×64 sheet named after the object.
        sprite.spriteSheet = Art(go.name, 64 * frames, 64);
        sprite.spriteNumber = frames;
        sprite.depth = depth;
        sprite.animationTime = 1f;
        sprite.loop = true;
        sprite.animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(2, 1));
        return sprite;
    }

    /// <summary>An interactive item that can be placed: a prefab, or one placed in the level.</summary>
    static GameObject Item(string name, Transform parent, Camera camera, float x, float y)
    {
        GameObject item = Box(name, parent, x, y, 1f, 1f);
        Rigidbody body = item.AddComponent<Rigidbody>();
        // Kinematic with no gravity, so physics does not move the item on its own.
        body.isKinematic = true;
        body.useGravity = false;
        item.AddComponent<InteractiveItem>().allowRotation = true;
        item.AddComponent<ItemCollisionHelper>();
        item.AddComponent<ItemGameCtrl>();
        // Depth 1, and the 64×64 sheet from AddSprite is replaced by a 32×32 one.
        AddSprite(item, camera, 1, 1).spriteSheet = Art(name, 32, 32);
        return item;
    }

    /// <summary>A kind of item in the band: its prefab and button art.</summary>
    static ItemDefLinks ItemKind(string name, GameObject band, Camera camera)
    {
        ItemDefLinks links = new GameObject(name + "Def").AddComponent<ItemDefLinks>();
        links.transform.parent = band.transform;
        // The item is made with no parent at the origin and then taken out of the scene, so it
        // serves only as the template for placed items.
        links.itemPlacedPrefab = EngineHost.Prefab(Item(name, null, camera, 0, 0));
        links.inGameName = name;
        links.btTextureOn = Art(name + "ButtonOn", 128, 96);
        links.btTextureOut = Art(name + "ButtonOut", 128, 96);
        return links;
    }

    /// <summary>Level1 to Level3: only the level index, the next level and the highlight differ.</summary>
    static void Level(int index, string next)
    {
        Common();
        // The MainCamera tag marks it as Camera.main; it sits at z -10, in front of the level at z
        // 0 and the band at z -5.
        GameObject cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
        cameraObject.transform.position = new Vector3(0, 0, -10);
        Camera camera = cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<ScreenResolutionLocker>().resolution = new Vector2(16, 10);
        cameraObject.AddComponent<CameraLayerSwitcher>().layerToApplyDuringGame = new LayerMask { value = 1 };
        ScoreManager scores = Add<ScoreManager>("ScoreManager");
        EndMenu end = Add<EndMenu>("EndMenu");

        GameObject root = new GameObject("Level");
        EnvironmentData limits = root.AddComponent<EnvironmentData>();
        limits.xMin = -8;
        limits.xMax = 8;
        limits.yMax = -6;
        // The ground spans x -8 to 8, the same range as limits.xMin and xMax, with its top at y
        // -3.
        Box("Ground", root.transform, 0, -3.5f, 16, 1).tag = "Ground";
        AddSprite(Box("Wall", root.transform, -7, -2, 0.5f, 2), camera, 1);
        // A trigger collectible; the door below lists this object as its only required item.
        GameObject key = Box("Key", root.transform, -5, -2.6f, 0.5f, 0.5f, true);
        key.AddComponent<CollectibleItem>();
        key.AddComponent<ItemGameCtrl>();
        AddSprite(key, camera, 1);

        GameObject player = Box("Player", root.transform, -2, -2.5f, 1, 1);
        AddSprite(player, camera, 4);
        CharacterController2D controller = player.AddComponent<CharacterController2D>();
        player.rigidbody.isKinematic = true;
        player.rigidbody.useGravity = false;
        controller.velocity = new Vector2(2.5f, 0);
        controller.LevelLimits = limits;
        player.AddComponent<PlayerGameCtrl>();
        HouseReach house = player.AddComponent<HouseReach>();

        // Tagged Apple and collectible, on the ground line at x 0, between the player at -2 and
        // the door at 2.
        GameObject apple = Box("Apple", root.transform, 0, -2.6f, 0.5f, 0.5f, true);
        apple.tag = "Apple";
        apple.AddComponent<CollectibleItem>();
        apple.AddComponent<ItemGameCtrl>();
        AddSprite(apple, camera, 1);
        GameObject door = Box("Door", root.transform, 2, -2, 0.5f, 2);
        door.AddComponent<Door>();
        door.GetComponent<RequireCollectedItem>().requiredItems = new[] { key };
        // The door's sprite is the only one set not to loop.
        AddSprite(door, camera, 4).loop = false;
        GameObject spring = Box("SpringFlower", root.transform, 3.5f, -2.75f, 1, 0.5f, true);
        spring.AddComponent<SpringFlower>().ejectionForce = 6;
        AddSprite(spring, camera, 4);
        spring.AddComponent<ResettableSprite>();
        // Setting tag through the Sprite component tags its GameObject, the house box.
        AddSprite(Box("House", root.transform, 5.5f, -2.5f, 2f, 1f), camera, 1).tag = "House";

        GameObject band = new GameObject("Sweetband");
        band.transform.position = new Vector3(0, 0, -5);
        GameObject items = new GameObject("Items");
        items.transform.parent = root.transform;
        ItemModifier modifier = items.AddComponent<ItemModifier>();
        // Only index 1, Level2, uses the complex highlight; this is the one per-level difference
        // besides the index and the next scene.
        modifier.complexHighlight = index == 1;
        modifier.goodColor = new Color(0, 1, 0, 1);
        modifier.badColor = new Color(1, 0, 0, 1);
        modifier.selectedSpriteDepth = -2;
        GameObject arrow = Box("RotationArrow", null, 0, 0, 0.5f, 0.5f, true);
        AddSprite(arrow, camera, 1, -2);
        // Turned into a template like the item prefabs, so the arrow itself never appears in the
        // scene.
        modifier.rotationArrow = EngineHost.Prefab(arrow);
        modifier.sweetband = band;
        // A plank already placed in the level under Items, at x 6.5, right of the house.
        Item("Plank", items.transform, camera, 6.5f, 0);

        Sweetband sweetband = band.AddComponent<Sweetband>();
        ItemDefLinks box = ItemKind("Box", band, camera), plank = ItemKind("Plank", band, camera);
        // Three entries from two kinds: the same Box links object appears twice, then Plank.
        sweetband.itemToPlace = new[] { box, box, plank };
        sweetband.skin = Skin("NoImage", "SweetbandContentText", "SweetbandContentCounter");
        sweetband.foldSpeed = 20;
        sweetband.sweetbandTex = Art("SweetbandBackground", 200, 600);
        sweetband.arrowLeft = Art("ArrowLeft", 40, 80);
        sweetband.arrowRight = Art("ArrowRight", 40, 80);
        sweetband.folderAreaWidth = 40;
        sweetband.arrowMargin = 5;
        sweetband.contentMargin = new Vector2(10, 10);
        sweetband.itemModifierItem = items;
        sweetband._scrollCtrl = band.AddComponent<InputScrollingCtrl>();
        sweetband._scrollCtrl.InputCtrl = band.AddComponent<AInput>();
        sweetband._scrollCtrl.InputCtrl.deltaMaxForAClick = 0.02f;

        StartButton start = Add<StartButton>("StartButton");
        start.skin = Skin("StartButton", "StopButton");
        start.lvlElemRoot = root;
        start.sweetband = band;
        start.startButton = Elem("Start", 0.06f, 0.08f, 0.1f, 0.1f);
        // The start button is shared with the player's controller and its HouseReach.
        controller.sandBox = start;
        house.sandBoxSystem = start;

        GameMenu menu = Add<GameMenu>("GameMenu");
        menu.skin = Skin("MenuButton");
        menu.button = Elem("Menu", 0.06f, 0.22f, 0.1f, 0.1f);
        PauseMenu pause = Add<PauseMenu>("PauseMenu");
        // Made inactive before the scene is woken, so its scripts get no Awake until the object is
        // activated; it hangs under the game menu object.
        pause.gameObject.active = false;
        pause.transform.parent = menu.transform;
        pause.skin = Skin("ContinueButton", "ResetButton", "BackToMenuButton");
        pause.levelLoader = loader;
        pause.menuBackground = Elem("PauseBackground", 0.5f, 0.5f, 0.5f, 0.6f);
        pause.continueButton = Elem("Continue", 0.5f, 0.25f, 0.6f, 0.2f);
        pause.resetButton = Elem("Reset", 0.5f, 0.5f, 0.6f, 0.2f);
        pause.exitButton = Elem("Exit", 0.5f, 0.75f, 0.6f, 0.2f);

        GUICursor cursor = Add<GUICursor>("Cursor");
        cursor.arrowTex = Art("CursorArrow", 256, 64);
        cursor.imageWidth = 64;
        cursor.interval = 0.25f;
        cursor.depth = -11;
        cursor.direction = Sprite.eDirection.Left;
        cursor.rect = new Rect(90, 20, 48, 32);

        scores.player = controller;
        // Level indices run 0 to 2 while the scene indices of the same levels are 2 to 4.
        scores.iCurrentLevelIdx = index;
        scores.apple = Elem("AppleCounter", 0.5f, 0.05f, 0.04f, 0.05f);
        scores.vAppleSpace = 0.25f;
        scores.appleFullTex = Art("AppleFull");
        scores.appleEmptyTex = Art("AppleEmpty");
        end.skin = Skin("ExitButton", "NextButton", "RepeatButton");
        end.depth = -30;
        // The next scene name passed in from Register, e.g. "Level2" when this builds Level1.
        end.nextLevelName = next;
        end.player = controller;
        // The start button, game menu and band objects, each wrapped in a GameObjectDatas entry.
        end.gameObjectToDisable = new[] { start.gameObject, menu.gameObject, band }.Select(g => new LanreTec.Unity.GameObjectDatas { gameObject = g }).ToArray();
        end.levelLoader = loader;
        end.backgroundMenu = Art("EndMenuBackground", 400, 240);
        end.guiMenu = Elem("EndMenu", 0.5f, 0.5f, 0.5f, 0.4f);
        end.exitButton = Elem("Exit", 0.2f, 0.5f, 0.25f, 0.4f);
        end.repeatButton = Elem("Repeat", 0.5f, 0.5f, 0.25f, 0.4f);
        end.nextButton = Elem("Next", 0.8f, 0.5f, 0.25f, 0.4f);
    }
}
