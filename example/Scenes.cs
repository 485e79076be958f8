// The four scenes, built in code as the engine would load them, with blank placeholder art and
// sound, and the host's frame and key helpers. The tests build the same scenes.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Its only state is the registered flag; the builders below run inside Engine.Load, after it has
/// already cleared the previous scene.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// One frame of a 60-per-second loop, so Run(1) steps 60 frames.
    /// </summary>
    public const float Frame = 1f / 60;
    /// <summary>
    /// Open runs again for every fresh start. Registering only once keeps the build list at Boot 0,
    /// Logo 1, Intro 2 and default 3, which a scene load by number indexes.
    /// </summary>
    static bool registered;

    /// <summary>Registers the scenes in build order and opens one as a fresh start, with a fixed random seed.</summary>
    public static void Open(string scene, int seed = 1)
    {
        if (!registered)
        {
            Engine.AddScene("Boot", () => Make("Boot").AddComponent<LoadDefaultLevel>());
            // The Logo splash image starts fully transparent and the Intro one fully opaque.
            Engine.AddScene("Logo", () => Splash<KillerWhaleLogo>("Logo", 0));
            Engine.AddScene("Intro", () => Splash<IntroSC>("Intro", 1));
            Engine.AddScene("default", Default);
            registered = true;
        }
        // Reseeded on every Open, so replaying the same commands draws the same random numbers.
        UnityEngine.Random.InitState(seed);
        // timeScale is static and outlives scene loads, so each fresh start puts it back to 1.
        Time.timeScale = 1;
        // Awake runs as each script is added during the build; Start and Update wait for the first
        // step of Run.
        Engine.Load(scene);
    }

    public static void Run(float seconds)
    {
        // The frame count is rounded: 0.5 s gives 30 frames, 0.02 s gives 1, and 0.005 s gives
        // none, so nothing happens.
        for (int i = 0; i < Math.Round(seconds / Frame); i++) Engine.Step(Frame);
    }

    /// <summary>Holds keys such as "A", "A+W", "Space" or "2" for the given seconds, then releases them.</summary>
    public static void Hold(string keys, float seconds)
    {
        // For digits, only the first character is read, so "2" gives Alpha2. Other names are
        // parsed ignoring case, so "space" works, and an unknown name throws.
        var codes = keys.Split('+').Select(k => char.IsDigit(k[0]) ? KeyCode.Alpha1 + (k[0] - '1') : Enum.Parse<KeyCode>(k, true)).ToList();
        // Input sees the keys from the first stepped frame on, and GetKeyDown is true only on that
        // frame. If Run steps no frame, the keys are released unseen.
        codes.ForEach(Input.Hold);
        Run(seconds);
        // GetKeyUp for these keys shows on the first frame of the next command that steps.
        codes.ForEach(Input.Release);
    }

    static void Splash<T>(string name, float alpha) where T : MonoBehaviour, new()
    {
        var splash = Make(name);
        splash.AddComponent<Image>().color = new Color(1, 1, 1, alpha);
        splash.AddComponent<T>();
    }

    /// <summary>The game: planet of radius 15, the monument at angle 0, spawners at 90, 180, 270, water at 45.</summary>
    static void Default()
    {
        // Tagged UISC, the tag by which Program's state line looks up the interface.
        var ui = Make("UI", tag: "UISC");
        var hud = ui.AddComponent<GameInterface>();
        // Head images in the order Fox, Bear, Sail, so the state line's head is 0, 1 or 2 for
        // these.
        hud.Head = new[] { "Fox head", "Bear head", "Sail head" }.Select(n => Img(n, ui).gameObject).ToArray();
        hud.HealthBar = Img("Health bar", ui);
        hud.ObeliskProgressBar = Img("Gauge bar", ui);
        hud.ObeliskProgressMonument = Img("Gauge monument", ui);
        // The frame keeps its own anchored position, starting at x 500, which the state line
        // prints as alert.
        hud.ObeliskCamFrame = Make("Alert frame", ui.transform).AddComponent<RectTransform>();
        hud.ObeliskCamFrame.anchoredPosition = new Vector2(500, 0);
        var win = Make("Win", ui.transform);
        // Hidden until a script shows it; Program's continue command acts only while it is active.
        win.SetActive(false);

        // The hero stays at the planet's centre, and its children sit 15 up on the surface, so
        // turning the hero's angle carries them round.
        var hero = Make("Hero", tag: "Player");
        var sprite = Make("Sprite", hero.transform, height: 15).AddComponent<SpriteRenderer>();
        var shadow = Make("Shadow", hero.transform, height: 15).AddComponent<SpriteRenderer>();
        var animated = Make("Animated", hero.transform, height: 15);
        animated.AddComponent<SpriteRenderer>();
        // The animated sprite starts inactive; so does the fight music below, which is also muted.
        animated.SetActive(false);
        var fight = Make("Fight music", hero.transform).AddComponent<AudioSource>();
        fight.clip = new AudioClip("fight", 120);
        fight.volume = 0;
        fight.gameObject.SetActive(false);
        // The hero's box is 2 wide and sits 15.5 up the hero's y. The contact test turns that
        // offset with the hero's angle, so the box follows the hero round the surface.
        Box(hero, 2, 15.5f);
        var planet = Make("Planet");
        // Tagged MainCamera so Camera.main finds it; it hangs 15 up from the planet's centre.
        Make("Main Camera", planet.transform, height: 15, tag: "MainCamera").AddComponent<Camera>().orthographicSize = 10;

        // Added before its fields are set, so PlayerAction's Awake runs while they are still at
        // their defaults; the same holds for StartInterface below.
        var player = hero.AddComponent<PlayerAction>();
        player.Win = win;
        player.ICanSenseTheEnergyUnderwater = new AudioClip("ICanSenseTheEnergyUnderwater", 3);
        player.IMissTheTasteOfBlood = new AudioClip("IMissTheTasteOfBlood", 3);
        player.ThisCristal = new AudioClip("ThisCristal", 2);
        player.fight = fight;
        player.textSound = Make("Voice", hero.transform).AddComponent<AudioSource>();
        // Three forms, each given walking speed, damage scale, regeneration and collider size; the
        // second, for instance, walks at 25 with half damage, half regeneration and a collider of
        // 2.
        player.formValueReference = new[] { Form(40, 1.5f, 1, 1), Form(25, 0.5f, 0.5f, 2), Form(30, 1, 1, 1.5f) };
        player.speed = 25;
        player.followSpeed = 3;
        player.planet = planet.transform;
        player.mist = Make("Mist").transform;
        player.zoomSpeed = player.heightSpeed = 0.1f;
        player.damagePerTime = 60;
        player.attackTime = 0.4f;
        player.actualTransform = sprite.transform;
        player.spriteRenderer = sprite;
        player.shadow = shadow;
        player.animator = animated.AddComponent<Animator>();
        hud.PlayerSC = player;

        var menu = Make("Start menu");
        var start = menu.AddComponent<StartInterface>();
        start.FoxGhostArt = Img("Fox ghost", menu);
        start.ambient = menu.AddComponent<AudioSource>();
        start.fight = fight;
        start.FoxSprites = Frames(10);
        start.playerAction = player;

        // The monument stands at angle 0, placed 15 up by its own position rather than by a
        // collider offset.
        var obelisk = Make("Obelisk", height: 15, tag: "Obelisk");
        Box(obelisk, 1);
        // Marked as a prefab before Body is added, so nothing under it is live: the Enemy below is
        // not awoken here, only in each copy that Instantiate makes.
        var creature = new GameObject("Creature");
        Engine.KeepAsPrefab(creature);
        var body = Make("Body", creature.transform, height: 15, tag: "Enemy");
        var enemy = body.AddComponent<Enemy>();
        (enemy.speed, enemy.hp, enemy.obeliskPoints, enemy.remains) = (30, 100, 10, Frames(2));
        (enemy.damagePlayer, enemy.damageObelisk, enemy.attackTime) = (10, 5, 1);
        body.AddComponent<Animator>();
        Box(body, 1);
        // Each spawner object stays at the centre, and its 4-wide box is pushed 15 up its turned y
        // onto the surface.
        foreach (var angle in new[] { 90, 180, 270 })
        {
            var spawnerObject = Make("Spawner " + angle, angle: angle);
            Box(spawnerObject, 4, 15);
            // All three spawners share the same creature prefab and the one obelisk.
            var spawner = spawnerObject.AddComponent<EnemySpawner>();
            (spawner.limitPerWave, spawner.groupCount, spawner.waveSpawnTime) = (4, 3, 3);
            (spawner.enemySpawnTime, spawner.sendGroupToObeliskTime) = (1, 3);
            (spawner.enemyPrefab, spawner.obelisk) = (creature, obelisk.transform);
        }

        var sound = Make("Sound manager");
        sound.AddComponent<AudioSource>();
        // Clips are named by set and number: 3 woosh, 5 bear_hit, 5 bear, 10 die and 13 speech, 36
        // in all, from woosh_1 to speech_13, each half a second long.
        sound.AddComponent<SoundManager>().sounds = new[] { ("woosh", 3), ("bear_hit", 5), ("bear", 5), ("die", 10), ("speech", 13) }
            .SelectMany(s => Enumerable.Range(1, s.Item2).Select(n => new AudioClip(s.Item1 + "_" + n, 0.5f))).ToList();

        // The water area is at 45 degrees. The left and right walls stand 8 degrees to either
        // side, at 53 and 37, their boxes 13.75 up; the bottom box is 12 up at 45, and the top box
        // is 14.5 up at 58.
        Box(Make("Water", angle: 45, tag: "WaterTriger"), 4, 15);
        Box(Make("Wall left", angle: 53, tag: "WallLeft"), 2, 13.75f);
        Box(Make("Wall right", angle: 37, tag: "WallRight"), 2, 13.75f);
        Box(Make("Wall bottom", angle: 45, tag: "WallOnBottom"), 1, 12);
        Box(Make("Wall top", angle: 58, tag: "WallTop"), 1, 14.5f);

        player.ShardsParent = Make("Shards").transform;
        // One shard sits on the surface at 330 degrees, 15 up, and one underwater at 45 degrees,
        // 13.5 up. Each has a separate untagged trigger, named as given, 3 wide at the same angle
        // and height.
        foreach (var (angle, height, trigger) in new[] { (330, 15f, "FirstShardSurvace"), (45, 13.5f, "FirstShardUnderwater") })
        {
            var shard = Make("Shard", player.ShardsParent, angle: angle);
            shard.AddComponent<ShardRespawn>().TimeRange = new Vector2(3, 5);
            // The tagged collider is placed under the shard at the given height, so it turns with
            // the shard's angle.
            Box(Make("ShardCol", shard.transform, height: height, tag: "Shard"), 1);
            Box(Make(trigger, angle: angle), 3, height);
        }
    }

    /// <summary>
    /// ZoomDistance grows with collider size, so size 2 gives 10. Every form gets the same six
    /// animations, each of four blank frames at speed 8 and named after its type, such as
    /// "Walking".
    /// </summary>
    static FormValueReference Form(float walkingSpeed, float damageScale, float regeneration, float colliderSize) => new FormValueReference
    {
        WalkingSpeed = walkingSpeed,
        FollowingSpeed = 3,
        DamageScale = damageScale,
        HpRegenerationSpeed = regeneration,
        ColliderSize = new Vector2(colliderSize, colliderSize),
        ColliderOffset = new Vector2(0, 15.5f),
        ZoomDistance = 8 + colliderSize,
        HeightDistance = 15,
        Animations = new[] { AnimationType.Indle, AnimationType.Walking, AnimationType.Atack, AnimationType.Swimming, AnimationType.Dive, AnimationType.Ascent }
            .Select(type => new SpriteAnimation { name = type.ToString(), sprite = Frames(4), speed = 8, animationType = type }).ToArray(),
    };

    /// <summary>A new object under parent, turned by angle about the planet's centre, at height along its parent's up.</summary>
    static GameObject Make(string name, Transform parent = null, float angle = 0, float height = 0, string tag = "Untagged")
    {
        var g = new GameObject(name) { tag = tag };
        // A fresh object is still at the origin, so parenting keeps that. The local height and
        // angle set next then count from the parent, and the angle turns only the object's
        // children and collider offset about its own origin.
        g.transform.parent = parent;
        g.transform.localPosition = new Vector3(0, height);
        g.transform.localEulerAngles = new Vector3(0, 0, angle);
        return g;
    }

    /// <summary>
    /// A square box whose offset runs along the object's turned y; this is how objects left at the
    /// centre put their box on the surface.
    /// </summary>
    static void Box(GameObject g, float size, float offsetY = 0)
    {
        var box = g.AddComponent<BoxCollider2D>();
        box.size = new Vector2(size, size);
        box.offset = new Vector2(0, offsetY);
    }

    static Image Img(string name, GameObject parent) => Make(name, parent.transform).AddComponent<Image>();

    /// <summary>
    /// Blank sprites; only the count matters.
    /// </summary>
    static Sprite[] Frames(int count) => Enumerable.Range(0, count).Select(_ => new Sprite()).ToArray();
}
