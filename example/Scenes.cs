// The game's scenes and prefabs, built in code as the Unity editor would have laid them out: only
// the objects, names, tags, components and inspector fields that the scripts look up or read.
// Art and sound are blank placeholders.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds every scene and prefab from code and registers each builder with Engine under the name
/// the scripts use. Register must run before the first LoadScene, as Program does.
/// </summary>
public static class Scenes
{
    public const string Intro = "Intro";
    /// <summary>
    /// The main scene's name includes a folder path, and Player.Show compares the loaded scene's
    /// name against this exact string.
    /// </summary>
    public const string Main = "Scenes/Oculus_Bis";
    public const string PostGame = "PostGameScreen";

    public static void Register()
    {
        Engine.RegisterScene(Intro, BuildIntro);
        Engine.RegisterScene(Main, BuildMain);
        Engine.RegisterScene(PostGame, BuildPostGame);

        // Prefabs are registered by resource name. Sound prefabs are prefixed with "Sounds/".
        Engine.RegisterPrefab("Launcher", BuildLauncher);
        // Both shine prefabs share one builder and differ only in the root object's name.
        Engine.RegisterPrefab("Shine", () => BuildShine("Shine"));
        Engine.RegisterPrefab("GoldenShine", () => BuildShine("GoldenShine"));
        Engine.RegisterPrefab("Impact", BuildImpact);
        Engine.RegisterPrefab("VisualFeedbackFixed", BuildVisualFeedback);
        Engine.RegisterPrefab("Marker", () => Make("Marker"));
        // This stand-alone Ball has no parent and is named "Ball", unlike the pooled balls built
        // in BuildPool.
        Engine.RegisterPrefab("Ball", () => BuildBall("Ball", BallType.Standard, null));
        Engine.RegisterPrefab("BallLaunching", () => Make("BallLaunching"));
        foreach (string sound in new[] { "GroundImpact", "RimImpact", "BackboardImpact", "GlassBreak", "Swish1", "Swish2", "Swish3", "Goal", "GoldenGoal", "ReversedBasket" })
        {
            // Each closure gets its own copy of the name, so "Sounds/Goal" builds an object named
            // Goal.
            string name = sound;
            Engine.RegisterPrefab("Sounds/" + name, () => BuildSound(name));
        }
    }

    // ---- helpers ----

    static GameObject Make(string name, Transform parent = null, Vector3? localPosition = null, string tag = null)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps local values, so localPosition below is measured from the parent.
        if (parent != null) go.transform.SetParent(parent, false);
        if (localPosition.HasValue) go.transform.localPosition = localPosition.Value;
        if (tag != null) go.tag = tag;
        return go;
    }

    static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        // The setter runs after the component exists, so it can add further components and point
        // fields at them, as many builders do.
        T c = go.AddComponent<T>();
        set?.Invoke(c);
        return c;
    }

    static TextMeshPro Text(string name, Transform parent, string text = "")
    {
        // The default text is empty. Player.Show skips stat and ladder lines whose text stays
        // empty.
        return Add<TextMeshPro>(Make(name, parent), t => t.text = text);
    }

    static MeshRenderer Renderer(GameObject go, string material)
    {
        // Each renderer gets its own new material, named so it can be told apart.
        return Add<MeshRenderer>(go, r => r.sharedMaterial = new Material { name = material });
    }

    static SphereCollider Sphere(GameObject go, float radius, bool trigger = false)
    {
        return Add<SphereCollider>(go, c => { c.radius = radius; c.isTrigger = trigger; });
    }

    /// <summary>An animation clip that ends after a set time by sending a method to an object.</summary>
    static Animator Clip(GameObject go, string parameter, float length, GameObject target, string method)
    {
        // An existing Animator is reused, so several clips on one object share it. The intro
        // object, for example, gets two events that both end at 3 seconds.
        Animator anim = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
        anim.AddEvent(parameter, length, target, method);
        return anim;
    }

    // ---- scenes ----

    static void BuildIntro()
    {
        GameObject cam = Make("Main Camera", null, new Vector3(0, 1.7f, 0), "MainCamera");
        Add<Camera>(cam);
        // The crosshair sits 1 unit in front of the camera. Its tag is what Player.Gaze looks for,
        // and its small trigger sphere is the collider the gaze messages carry.
        GameObject crossHair = Make("CrossHair", cam.transform, new Vector3(0, 0, 1), "CrossHair");
        Renderer(crossHair, "CrossHair");
        Sphere(crossHair, 0.05f, true);

        Material[] pictogramMaterials = { new Material { name = "Pictogram1" }, new Material { name = "Pictogram2" }, new Material { name = "Pictogram3" } };
        GameObject pictograms = Make("Pictograms", null, new Vector3(0, 1.7f, 3));
        // The Animator is added inside the setter, so DisplayPictograms and the Animator sit on
        // the same object.
        Add<DisplayPictograms>(pictograms, d => d._anim = Add<Animator>(pictograms));

        GameObject intro = Make("Intro");
        GameObject button = Make("Button", intro.transform, new Vector3(0, 1.2f, 2.5f));
        Renderer(button, "IntroButton");
        Sphere(button, 0.3f, true);
        // The Intro script is created first because the button's FocusButtonIntro needs it as its
        // _action.
        Intro script = Add<Intro>(intro, i =>
        {
            i._audio = Add<AudioSource>(intro);
            i._mats = pictogramMaterials;
        });
        // GetComponent finds the MeshRenderer added to the button a few lines above.
        script._button = Add<FocusButtonIntro>(button, b => { b._action = script; b._renderer = button.GetComponent<Renderer>(); });
        // The intro animation: at its end the pictograms are shown and the button can be used.
        Clip(intro, null, 3f, intro, "AllowButtonClick");
        // This reuses the intro object's Animator, and its event targets the pictograms object,
        // not the intro object.
        Clip(intro, null, 3f, pictograms, "Display");

        Add<Warnings>(Make("Warnings"));
    }

    static void BuildMain()
    {
        // The player's head. PlatformInitializer fixes the hoop to this camera.
        GameObject head = Make("HoopPosition", null, new Vector3(0, 1.7f, 0));
        // The camera is parented to the head object, so it sits at the head's height of 1.7.
        GameObject cam = Make("Camera", head.transform, null, "MainCamera");
        Add<Camera>(cam);
        GameObject crossHair = Make("CrossHair", cam.transform, new Vector3(0, 0, 1), "CrossHair");
        Renderer(crossHair, "CrossHair");
        Sphere(crossHair, 0.05f, true);

        // BonusManager.Start and Player.HoopPart both find the hoop by this tag.
        GameObject hoop = Make("Hoop", null, null, "Hoop");
        // BonusManager scales HoopRing. The RingCenter trigger (radius 0.2) and the Net are its
        // children, so they scale with it.
        GameObject ring = Make("HoopRing", hoop.transform, new Vector3(0, 0.1f, 0.25f));
        Sphere(Make("RingCenter", ring.transform), 0.2f, true);
        Add<Cloth>(Make("Net", ring.transform, new Vector3(0, -0.15f, 0), "NetCloth"));
        Add<Magnet>(ring, m => { m._isOn = true; m._effectDistance = 0.6f; m._intensity = 2f; });
        // RingCollider is a sibling of HoopRing at the same local position, not its child. Growing
        // the rim therefore leaves this solid 0.25 sphere unchanged.
        Sphere(Make("RingCollider", hoop.transform, new Vector3(0, 0.1f, 0.25f)), 0.25f);
        GameObject backboard = Make("HoopBackboard", hoop.transform, new Vector3(0, 0.3f, 0.5f));
        // The backboard is not drawn but still has a solid collider of radius 0.4.
        Renderer(backboard, "Backboard").enabled = false;
        Sphere(backboard, 0.4f);

        GameObject terrain = Make("TerrainColliders");
        // Ground must stay the first child, because Player.Frame takes GetChild(0).
        Sphere(Make("Ground", terrain.transform), 50f);

        BuildMusic();
        Add<AudioSource>(Make("Whistle"));
        BuildScoreboard();
        BuildPool();

        Add<PhaseManager>(Make("PhaseManager"));
        // The menus are built before the two boards. Their animators are then handed to the UI
        // manager with the results board first and the ladder second.
        OculusUIManager ui = BuildMenus();
        Animator results = BuildResultsBoard();
        BuildLeaderboard();
        ui._boardAnimators = new[] { results, BuildLadder() };

        GameObject rolling = Make("RollingMessage", null, new Vector3(0, 3, 6));
        // The message starts empty and shows a window of 24 characters, advancing every 0.15
        // seconds.
        RollingMessage message = Add<RollingMessage>(rolling, r =>
        {
            r._messageToDisplay = string.Empty;
            r._rollingDelay = 0.15f;
            r._characterAmountToDisplay = 24;
            r._textMesh = Add<TextMeshPro>(rolling);
        });
        Add<LoadInAppMessaging>(rolling, l => l._message = message);

        GameObject banner = Make("SponsorBanner", null, new Vector3(4, 3, 6));
        MeshRenderer bannerRenderer = Renderer(banner, "Banner");
        // The loader receives the banner's own shared material, so changing that material changes
        // what the banner shows.
        Add<LoadSponsorBanners>(banner, l => l._mat = bannerRenderer.sharedMaterial);

        Add<PlayingTimePolice>(Make("PlayingTimePolice"));
        Add<Session>(Make("Session"));
        Add<OnQuit>(Make("OnQuit"));
        Add<Track>(Make("Track"));
        Add<NetworkManager>(Make("NetworkManager"), n => n.delayBetweenRequests = 10f);

        GameObject cheerleaders = Make("Cheerleaders");
        // The two cheerleader Animators, in this order, are the ones CheerleaderManager toggles.
        Add<CheerleaderManager>(cheerleaders, c => c._cheerleaders = new[]
        {
            Add<Animator>(Make("Cheerleader1", cheerleaders.transform, new Vector3(-3, 0, 5))),
            Add<Animator>(Make("Cheerleader2", cheerleaders.transform, new Vector3(3, 0, 5)))
        });
        // With these values a bonus lasts 10 seconds, the rim grows to 1.5 times its size, and
        // launch speed is multiplied by 1.5.
        Add<BonusManager>(Make("BonusManager"), b => { b._duration = 10f; b._rimScale = 1.5f; b._launchSpeedFactor = 1.5f; });
        Add<ImpactGenerator>(Make("ImpactGenerator"), i => i._textures = new Texture[]
        {
            new Texture2D(2, 2) { name = "Crack1" }, new Texture2D(2, 2) { name = "Crack2" }, new Texture2D(2, 2) { name = "Crack3" }
        });

        GameObject instructions = Make("MultiplayerInstructions", null, new Vector3(0, 2.5f, 3));
        Add<RefreshMultiplayerInstructions>(instructions, r =>
        {
            r._message = Add<TextMeshPro>(instructions);
            // Ten colours, listed in order.
            r._playerColors = new[]
            {
                new Color(1, 0, 0), new Color(0, 0, 1), new Color(0, 1, 0), new Color(1, 1, 0), new Color(1, 0, 1),
                new Color(0, 1, 1), new Color(1, 0.5f, 0), new Color(0.5f, 0, 1), new Color(1, 1, 1), new Color(0.5f, 0.5f, 0.5f)
            };
        });

        Add<PlatformSpecificObject>(Make("MobileControls"), p => { p._displayOnMobile = true; p._displayOnPC = false; });
        GameObject mobileCamera = Make("MobileCamera");
        Add<Camera>(mobileCamera);
        // The mobile camera is paired with the Android and iPhone platforms.
        Add<PlatformDependant>(Make("Cameras"), p =>
        {
            p._cameras = new[] { mobileCamera };
            p._platforms = new[] { RuntimePlatform.Android, RuntimePlatform.IPhonePlayer };
        });
        Add<Autorotation>(Make("MenuBall", null, new Vector3(0, 2, 4)));
        // CirclePosition gets 8 objects on a radius of 2.
        Add<CirclePosition>(Make("Markers"), c => { c.nombreObjets = 8f; c.rayon = 2f; });
        GameObject trophy = Make("Trophy", null, new Vector3(2, 1, 4));
        Renderer(Make("Cup", trophy.transform), "Gold");
        Renderer(Make("Base", trophy.transform), "Wood");
        Add<TrophyIdentifier>(trophy, t => t._id = 1);

        // Last, so that the hoop and the camera exist when it fixes one to the other.
        Add<PlatformInitializer>(Make("PlatformInitializer"), p => p.serverPlatformArray = new[] { RuntimePlatform.LinuxPlayer, RuntimePlatform.WindowsPlayer });
    }

    static void BuildMusic()
    {
        GameObject music = Make("AmbiantMusic");
        // The main track plays at volume 0.5, the auxiliary source keeps its default, and the menu
        // source plays at 0.15.
        AudioSource main = Add<AudioSource>(music, a => a.volume = 0.5f);
        AudioSource auxiliary = Add<AudioSource>(Make("Auxiliary", music.transform));
        AudioSource menu = Add<AudioSource>(Make("Menu", music.transform), a => a.volume = 0.15f);
        Add<AmbiantMusicManager>(music, m =>
        {
            m._mainAudioSource = main;
            m._auxiliaryAudioSource = auxiliary;
            m._menuAudioSource = menu;
            m._arcadeMusic = new AudioClip { name = "ArcadeMusic" };
            m._survivalNormalLoop = new AudioClip { name = "SurvivalNormalLoop" };
            m._survivalStressLoop = new AudioClip { name = "SurvivalStressLoop" };
        });
    }

    static void BuildScoreboard()
    {
        GameObject board = Make("Scoreboard", null, new Vector3(0, 4, 9));
        Add<AudioSource>(board);
        GameObject time = Make("Time", board.transform);
        // The Time object carries both the TextMeshPro and the Timer: arcade lasts 60 seconds,
        // survival 10 seconds, and the survival stress threshold is 5.
        Add<TextMeshPro>(time);
        Add<Timer>(time, t => { t._arcadeDuration = 60f; t._survivalDuration = 10f; t._survivalStressThreshold = 5f; });
        // Both scores start as "00". Player.Show reads Scoreboard/HomeScore.
        Text("GuestScore", board.transform, "00");
        Text("HomeScore", board.transform, "00");
        // The BonusIndicator child is created inside the setter and is the object ScoreBoard
        // switches.
        Add<ScoreBoard>(board, s => s._bonusIndicator = Make("BonusIndicator", board.transform));
    }

    static void BuildPool()
    {
        // Pooled balls are parented under this object 10 units below the origin. It is tagged
        // Pool.
        GameObject pool = Make("Pool", null, new Vector3(0, -10, 0), "Pool");
        Add<PoolManager>(Make("PoolManager"), p =>
        {
            p._comboFeedbackColorEditor = new Color(1, 0.5f, 0);
            p._swishFeedbackColorEditor = new Color(0, 0.6f, 1);
            p._goldenFeedbackColorEditor = new Color(1, 0.85f, 0);
            p._rugbyFeedbackColorEditor = new Color(0.6f, 0.3f, 0.1f);
            p._rimshotFeedbackColorEditor = new Color(0.8f, 0, 0.8f);
        });
        // This builds 12 standard, 2 golden, 6 bowling and 10 rugby balls, 30 in all. Names join
        // the enum name and an index, for example RugbyBall3.
        var counts = new[] { (BallType.Standard, 12), (BallType.Golden, 2), (BallType.Bowling, 6), (BallType.Rugby, 10) };
        foreach (var (type, count) in counts)
            for (int i = 0; i < count; i++)
                BuildBall(type + "Ball" + i, type, pool.transform);
    }

    static GameObject BuildBall(string name, BallType type, Transform pool)
    {
        GameObject ball = Make(name, pool);
        // Bowling balls weigh 7; every other type weighs 0.6.
        Add<Rigidbody>(ball, r => r.mass = type == BallType.Bowling ? 7f : 0.6f);
        Sphere(ball, 0.12f);
        // Every ball gets a lifetime of 2, and only golden balls are flagged as golden.
        Add<BallLife>(ball, b => { b.lifetime = 2f; b.isGolden = type == BallType.Golden; });
        Add<PoolItem>(ball, p => p._ballType = type);
        Add<ParticleSystem>(Make("BonusParticle", ball.transform));
        return ball;
    }

    static OculusUIManager BuildMenus()
    {
        GameObject ui = Make("OculusUIManager");
        GameObject logo = Make("Logo", ui.transform, new Vector3(0, 3.5f, 3));
        GameObject container = Make("Menus", ui.transform);
        // Each call adds one menu object under Menus, with one button per action. Player.Show
        // reports these as menu/action.
        BuildMenu(container, "MainMenu", "arcade", "survival", "ultimate", "multiplayer", "exit");
        BuildMenu(container, "MultiplayerMenu", "players_amount_2", "players_amount_3", "players_amount_4", "menu_MainMenu");
        BuildMenu(container, "NextPlayerMenu", "ready");
        BuildMenu(container, "ContinueMultiplayer", "keep_playing", "announce_winner");
        BuildMenu(container, "HideScoreboardMenu", "hide_resultsboard");
        BuildMenu(container, "HideLadderMenu", "hide_ladder");
        return Add<OculusUIManager>(ui, m =>
        {
            m._speed = 3f;
            m._menuContainer = container.transform;
            m._logo = logo.transform;
        });
    }

    static void BuildMenu(GameObject container, string menu, params string[] actions)
    {
        GameObject parent = Make(menu, container.transform);
        foreach (string action in actions)
        {
            // Each button is named after its action and has a 0.2 trigger sphere, so gazing at it
            // sends trigger messages.
            GameObject button = Make(action, parent.transform);
            Renderer(button, "Button");
            Sphere(button, 0.2f, true);
            Add<AudioSource>(button);
            // The particle does not play on awake.
            Add<ParticleSystem>(Make("Particle", button.transform), p => p.playOnAwake = false);
            GameObject tooltip = Make("Tooltip", button.transform, new Vector3(0, 0.3f, 0));
            // The tooltip sits 0.3 above the button, and its text is the action string.
            Text("Text", tooltip.transform, action);
            FocusButton focus = Add<FocusButton>(button, b => { b._action = action; b._depth = 2.5f; b._renderer = button.GetComponent<Renderer>(); });
            // The tooltip's Animator lives on the tooltip child and is linked to the button's
            // FocusButton.
            Add<Tooltip>(button, t => { t._anim = Add<Animator>(tooltip); t._focusButton = focus; });
        }
    }

    static Animator BuildResultsBoard()
    {
        // The results board is placed at the same position as the ladder board.
        GameObject board = Make("ResultsBoard", null, new Vector3(-3, 2, 5));
        Add<ResultsboardManager>(board, r =>
        {
            // The texts are named Stat1Key to Stat4Value and Total, the paths Player.Show reads.
            r._stat1Key = Text("Stat1Key", board.transform); r._stat1Value = Text("Stat1Value", board.transform);
            r._stat2Key = Text("Stat2Key", board.transform); r._stat2Value = Text("Stat2Value", board.transform);
            r._stat3Key = Text("Stat3Key", board.transform); r._stat3Value = Text("Stat3Value", board.transform);
            r._stat4Key = Text("Stat4Key", board.transform); r._stat4Value = Text("Stat4Value", board.transform);
            r._total = Text("Total", board.transform);
            r._audioLoop = Add<AudioSource>(Make("Loop", board.transform));
            r._audioSuccess = Add<AudioSource>(Make("Success", board.transform));
        });
        // The board's "Show" animation ends by starting the stats animation.
        return Clip(board, "Show", 1f, board, "ShowScoreAnimation");
    }

    static void BuildLeaderboard()
    {
        GameObject board = Make("Leaderboard", null, new Vector3(3, 2, 5));
        // A trigger sphere of radius 1, with an approach distance of 1.5.
        Sphere(board, 1f, true);
        Add<ApprochView>(board, a => a._distance = 1.5f);
        GameObject lines = Make("Lines", board.transform);
        // One template line at y = 1 under Lines. LeaderboardManager receives it as _firstLine,
        // with a line height of 0.1.
        GameObject line = Make("Line", lines.transform, new Vector3(0, 1, 0));
        Add<EntryDisplay>(line, e =>
        {
            e._rank = Text("Rank", line.transform);
            e._name = Text("Name", line.transform);
            e._score = Text("Score", line.transform);
            // The player's own line is gold; other lines are white.
            e._mineColor = new Color(1, 0.85f, 0);
            e._othersColor = Color.white;
        });
        Add<LeaderboardManager>(board, l =>
        {
            l._firstLine = line;
            l._title = Text("Title", board.transform);
            l._lineHeight = 0.1f;
            l._pseudoReminder = Text("Nickname", board.transform);
            l._competitionCategory = Text("Category", board.transform);
        });
    }

    static Animator BuildLadder()
    {
        GameObject board = Make("LadderBoard", null, new Vector3(-3, 2, 5));
        // This Animator becomes the second of the UI manager's board animators.
        Animator anim = Add<Animator>(board);
        Add<LadderManager>(board, l => l._lines = new[]
        {
            Text("Line1", board.transform), Text("Line2", board.transform), Text("Line3", board.transform), Text("Line4", board.transform)
        });
        return anim;
    }

    static void BuildPostGame()
    {
        // The post-game scene has a camera but no crosshair, so gaze messages there carry a null
        // collider.
        GameObject cam = Make("Main Camera", null, new Vector3(0, 1.7f, 0), "MainCamera");
        Add<Camera>(cam);
        GameObject screen = Make("FacebookFeatures", null, new Vector3(0, 1.7f, 2));
        // The button label here is a UnityEngine.UI Text, not a TextMeshPro.
        Add<FacebookFeatures>(screen, f => f.buttonText = Add<Text>(Make("ButtonText", screen.transform)));
    }

    // ---- prefabs ----

    static GameObject BuildLauncher()
    {
        GameObject launcher = Make("Launcher", null, new Vector3(0, 1.5f, 9), "Launcher");
        // The launcher faces toward negative z and slightly upward, back toward the player's head
        // at the origin.
        launcher.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0.35f, -1));
        Add<Launcher>(launcher, l => { l._platform = Platform.Console; l.force = 5f; });
        return launcher;
    }

    static GameObject BuildShine(string name)
    {
        GameObject shine = Make(name);
        GameObject particles = Make("Particles", shine.transform);
        // The particles last 1 second, and ParticleLife is attached to the same object.
        Add<ParticleSystem>(particles, p => p.duration = 1f);
        Add<ParticleLife>(particles);
        return shine;
    }

    static GameObject BuildImpact()
    {
        GameObject impact = Make("Impact");
        Renderer(impact, "Crack");
        return impact;
    }

    static GameObject BuildVisualFeedback()
    {
        GameObject feedback = Make("VisualFeedbackFixed");
        GameObject pivot = Make("Pivot", feedback.transform);
        Add<LookAt>(pivot);
        Text("Text", pivot.transform);
        Add<AnimationLife>(feedback);
        // After 1 second the clip sends DestroyMe to the feedback object itself.
        Clip(feedback, null, 1f, feedback, "DestroyMe");
        return feedback;
    }

    static GameObject BuildSound(string name)
    {
        GameObject sound = Make(name);
        // Play is called as soon as the object is built. The clip then sends DestroyMe after 2
        // seconds.
        Add<AudioSource>(sound, a => a.Play());
        Add<AnimationLife>(sound);
        Clip(sound, null, 2f, sound, "DestroyMe");
        return sound;
    }
}
