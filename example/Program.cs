// The start: the host's part of what Unity does when it plays the phone build. Unity's scenes are
// not files here, so this builds each scene's objects as its scene loads, runs frames, and fires
// the intro's animation events as the Animator would. Everything else is the game's own code.
using System;
using com.lantavik.gamemgmt;
using com.lantavik.travelchef;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        // Start resets the engine, makes Android the platform and hooks BuildScene before the boot
        // object and intro are built, so every scene the game loads afterwards gets its objects
        // built.
        TCIntro intro = Start(RuntimePlatform.Android);
        // Running 1.5 seconds of frames covers the one frame that GameManager's Start coroutine
        // waits before it calls GMStart on the modules.
        Engine.Run(1.5f);
        // BuildIntro gives the intro two TCIntroTools children, IntroScene1 and IntroScene2, so
        // the loop runs once for each.
        foreach (TCIntroTools scene in intro.GetComponentsInChildren<TCIntroTools>())
        {
            // SendMessage calls AnimationEvent with "ended" on every component of the intro root,
            // as an Animator clip event would.
            intro.gameObject.SendMessage("AnimationEvent", "ended");
            Engine.Run(0.5f);
            // The "playNext" event goes to the scene's own object. The half second of frames after
            // each event gives any scene load or coroutine it started time to run.
            scene.gameObject.SendMessage("AnimationEvent", "playNext");
            Engine.Run(0.5f);
        }
        // Indexing [0] throws when no TCPlayScene exists, so by this point the game must have
        // loaded TC4Play and BuildScene must have built its objects.
        UnityEngine.Object.FindObjectsOfType<TCPlayScene>()[0].OnPlayClick();
        Engine.Run(1f);
        // This has the same precondition for TC5World, because the world selection objects exist
        // only after BuildScene has run for that scene.
        WorldSelectionManager worlds = UnityEngine.Object.FindObjectsOfType<WorldSelectionManager>()[0];
        // The world name comes from World(), for example "World1" for the first world in the
        // config.
        Console.WriteLine("Scene: " + SceneManager.GetActiveScene().name + ", world: " + worlds.currentWorld.worldConfig.name);
    }

    /// <summary>A fresh engine on the given platform, the boot object and the intro scene.</summary>
    public static TCIntro Start(RuntimePlatform platform)
    {
        Engine.Reset();
        // The platform is set before any object exists, so the boot object's Awake methods already
        // see Android.
        Application.platform = platform;
        // BuildScene is subscribed before anything is built, so each later scene load passes
        // through it.
        SceneManager.sceneLoaded += BuildScene;
        BuildBoot();
        return BuildIntro();
    }

    public static TravelChefGameManager BuildBoot()
    {
        GameObject boot = new GameObject("GameManager");
        // The object stays inactive while its components are added, so the Awake of AudioManager
        // and TravelChefGameManager runs only at SetActive(true), after the clips and config are
        // assigned.
        boot.SetActive(false);
        AudioManager audio = boot.AddComponent<AudioManager>();
        audio.themeClips = new[] { Clip("introMusic", true), Clip("jungleMusic", true) };
        audio.soundClips = new[] { Clip("button"), Clip("planeGo"), Clip("star_unlock"), Clip("windUI") };
        // GameManager.Awake finds this AudioManager with GetComponent and does not add a second
        // one.
        TravelChefGameManager gameManager = boot.AddComponent<TravelChefGameManager>();
        gameManager.config = BuildConfig();
        boot.SetActive(true);
        return gameManager;
    }

    public static AudioManagerClip Clip(string name, bool loop = false)
    {
        // The AudioClip gets the same name. Loop defaults to false, so only the two theme clips
        // loop.
        return new AudioManagerClip { name = name, loop = loop, clip = new AudioClip { name = name } };
    }

    public static TCConfig BuildConfig()
    {
        TCConfig config = ScriptableObject.CreateInstance<TCConfig>();
        config.urlStores = "https://example.com/stores";
        config.urlAppStore = "https://example.com/appstore";
        config.urlGooglePlay = "https://example.com/googleplay";
        // World1 needs 0 stars and World2 needs 3; each world has 3 levels.
        config.worlds = new[] { World(1, 0, 3), World(2, 3, 3) };
        return config;
    }

    public static WorldScriptableObject World(int number, int requiredStars, int levels)
    {
        WorldScriptableObject world = ScriptableObject.CreateInstance<WorldScriptableObject>();
        world.name = "World" + number;
        world.number = number;
        world.numberString = number.ToString();
        world.requiredStars = requiredStars;
        // Each level is worth 3 stars, so 3 levels give a totalStars of 9.
        world.totalStars = levels * 3;
        // The red channel grows with the world number: 0.1 for World1 and 0.2 for World2.
        world.selectionBGColor = new Color(0.1f * number, 0.5f, 0.2f);
        world.worldLevels = new WorldLevelScriptableObject[levels];
        for (int i = 0; i < levels; i++)
        {
            world.worldLevels[i] = ScriptableObject.CreateInstance<WorldLevelScriptableObject>();
            // Level numbers start at 1 in each world.
            world.worldLevels[i].levelNumber = i + 1;
        }
        return world;
    }

    public static TCIntro BuildIntro()
    {
        GameObject root = new GameObject("Intro");
        // The root gets its own Animator next to TCIntro; the Animators of the two children are
        // the ones stored in introAnimators, in order.
        root.AddComponent<Animator>();
        TCIntro intro = root.AddComponent<TCIntro>();
        intro.introAnimators = new Animator[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject scene = Child(root, "IntroScene" + (i + 1));
            intro.introAnimators[i] = scene.AddComponent<Animator>();
            scene.AddComponent<TCIntroTools>();
        }
        return intro;
    }

    public static void BuildScene(Scene scene, LoadSceneMode mode)
    {
        Console.WriteLine("Scene loaded: " + scene.name);
        // Only TC4Play and TC5World get objects; any other scene only logs its name.
        if (scene.name == "TC4Play")
        {
            GameObject root = new GameObject("PlayScene");
            // The root is inactive until both buttons are assigned, so TCPlayScene wakes with them
            // already set.
            root.SetActive(false);
            TCPlayScene play = root.AddComponent<TCPlayScene>();
            play.buttonAppStore = Child(root, "AppStore");
            play.buttonGooglePlay = Child(root, "GooglePlay");
            root.SetActive(true);
        }
        else if (scene.name == "TC5World")
        {
            BuildWorldSelection();
        }
    }

    public static WorldSelectionManager BuildWorldSelection()
    {
        GameObject root = new GameObject("WorldSelection");
        // The root uses the same inactive build: all references below are wired before
        // WorldSelectionManager and the other components wake at SetActive(true).
        root.SetActive(false);
        root.AddComponent<Animator>();
        WorldSelectionManager manager = root.AddComponent<WorldSelectionManager>();
        root.AddComponent<SwipeHelper>();
        GameObject content = Child(root, "Content");
        manager.worldsContentRect = content.GetComponent<RectTransform>();
        manager.worldLevelContentRect = Child(root, "Levels").GetComponent<RectTransform>();
        GameObject background = Child(root, "Background");
        manager.worldSelectionBG = background.AddComponent<WorldSelectionBG>();
        manager.worldSelectionBG.plane = Child(background, "Plane");
        manager.worldSelectionBG.backButton = Child(background, "BackButton");
        manager.worldSelectionBG.background = Child(background, "Image").AddComponent<Image>();
        manager.worldLevelsDetailWorldNumber = Child(root, "DetailNumber").AddComponent<Text>();
        manager.worldLevelsDetailFlag = Child(root, "DetailFlag").AddComponent<Image>();
        manager.worldLevelsDetailLogo = Child(root, "DetailLogo").AddComponent<Image>();
        manager.worldStarsBG = Child(root, "DetailStarsBG").AddComponent<Image>();
        manager.worldStarsUnlocked = Child(root, "DetailStars").AddComponent<Text>();
        // There are three level slots, matching the three levels per world in BuildConfig; they
        // sit under Levels.
        manager.worldLevelItems = new WorldLevelItem[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject item = Child(manager.worldLevelContentRect.gameObject, "Level" + (i + 1));
            manager.worldLevelItems[i] = item.AddComponent<WorldLevelItem>();
            manager.worldLevelItems[i].levelNumberText = Child(item, "Number").AddComponent<Text>();
        }
        // The config is read through TravelChefGameManager.instance, so BuildBoot must have run
        // first; Start does this before any scene loads.
        WorldScriptableObject[] worlds = TravelChefGameManager.instance.config.worlds;
        for (int i = 0; i < worlds.Length; i++)
        {
            GameObject world = Child(content, worlds[i].name);
            // Worlds are spaced 1080 units apart horizontally: World1 at x 0 and World2 at x 1080.
            world.transform.localPosition = new Vector3(1080 * i, 0);
            world.AddComponent<Animator>();
            WorldSelectionFG fg = world.AddComponent<WorldSelectionFG>();
            fg.worldConfig = worlds[i];
            fg.requiredStarsText = Child(world, "RequiredStars").AddComponent<Text>();
            fg.unlockedStarsText = Child(world, "UnlockedStars").AddComponent<Text>();
            fg.worldNumberText = Child(world, "Number").AddComponent<Text>();
            fg.worldFlagImage = Child(world, "Flag").AddComponent<Image>();
            fg.worldLogoImage = Child(world, "Logo").AddComponent<Image>();
            fg.worldSelectionUnlockedImage = Child(world, "Unlocked").AddComponent<Image>();
            fg.worldSelectionLockedImage = Child(world, "Locked").AddComponent<Image>();
            fg.worldStarsBG = Child(world, "StarsBG").AddComponent<Image>();
        }
        root.SetActive(true);
        return manager;
    }

    public static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }
}
