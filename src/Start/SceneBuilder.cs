/*
 * Assembles the whole game scene in code. Build first fills the Resources registry with materials,
 * prefabs, shop items and missions, then the UI prefabs from Views.cs. Only after that does it
 * create the managers, camera, audio, stage, background and preview rig that load those paths.
 * Small helpers (New, Box, Source, Material, Sprite, Curve) make each object in one call, while
 * Skin, Trail and Mission tie a prefab path to its catalogue entry. Object names and registry
 * paths are the keys other code asks for, so each one here must match that request exactly.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the game's scene and its Resources in their plainest working form, with the values that
/// Unity's inspector would hold. Art is a blank named placeholder. Objects are built in the order
/// their Awakes must run: GameManager first, UIManager before NotificationHelper.
/// </summary>
public static partial class SceneBuilder
{
    /// <summary>
    /// ID of the free "Copter" skin, and DefaultTrail below is the ID of the free "Smoke" trail;
    /// the paid items carry their IDs inline in BuildAssets.
    /// </summary>
    const string DefaultBody = "19af05cca00ef8a418008115108bb07b";
    const string DefaultTrail = "a72de15cc8ad6f245b90abf7e00a7ba5";

    /// <summary>
    /// Assets and views are registered first so that every Resources path exists before any manager
    /// created below can load it. showroom only adds the showroom screen on top of the canvas and
    /// preview rig; without it the rig is still built but has no controls.
    /// </summary>
    public static void Build(bool showroom)
    {
        BuildAssets();
        BuildViews();

        GameManager game = New("GameManager", null).AddComponent<GameManager>();
        // Keys (0, .12) and (12, .25): the value rises from .12 at time 0 to .25 at time 12.
        game.speedCurve = Curve(0, .12f, 12, .25f);
        // The first and last keys share one green, so sampling at 0 and at 1 gives the same
        // colour, with blue in the middle at .5.
        game.colours = new Gradient
        {
            colorKeys = new[]
            {
                new GradientColorKey(new Color(.2f, .8f, .3f), 0),
                new GradientColorKey(new Color(.2f, .6f, .8f), .5f),
                new GradientColorKey(new Color(.2f, .8f, .3f), 1)
            }
        };
        // Three banks of three words each, at indexes 0 to 2.
        game.wordVault = new[]
        {
            new WordBank { words = new[] { "NICE", "GOOD", "SWEET" } },
            new WordBank { words = new[] { "GREAT", "AWESOME", "SUPERB" } },
            new WordBank { words = new[] { "AMAZING", "INSANE", "UNREAL" } }
        };

        GameObject cameraObject = New("Main Camera", null, typeof(Camera));
        cameraObject.tag = "MainCamera";
        // The camera starts at z = -20. The offset given to CameraManager keeps that same depth
        // and adds 4 on x.
        cameraObject.transform.position = new Vector3(0, 0, -20);
        cameraObject.AddComponent<CameraManager>().offset = new Vector3(4, 0, -20);
        cameraObject.AddComponent<ApplyImageEffect>().effectMaterial = Material("ImageEffect");
        cameraObject.AddComponent<BloomEffect>().iterations = 4;

        AudioManager audio = New("AudioManager", null).AddComponent<AudioManager>();
        audio.SoundFX = Source("SoundFX", audio.transform);
        audio.Constant = Source("Constant", audio.transform);
        audio.Constant.loop = true;
        audio.Constant.clip = new AudioClip { name = "music" };
        audio.CopterDown = Source("CopterDown", audio.transform);
        audio.CopterUP = Source("CopterUP", audio.transform);
        // GetFields returns only public fields, and this loop gives each AudioClip field a blank
        // clip named after that field, so none stays null. The AudioSource fields fail the type
        // test and keep the sources made above. The looping "music" clip belongs to the Constant
        // source, not to any field.
        foreach (var field in typeof(AudioManager).GetFields())
            if (field.FieldType == typeof(AudioClip))
                field.SetValue(audio, new AudioClip { name = field.Name });

        GameObject canvas = UI("Canvas", null, typeof(Canvas));
        UIManager ui = New("UIManager", null).AddComponent<UIManager>();
        ui.canvas = canvas.GetComponent<Canvas>();
        ui.heart = Sprite("heart");

        StageManager stage = New("StageManager", null).AddComponent<StageManager>();
        stage.stageGameObject = New("Stage", null);
        stage.generationDistance = 13;
        // Each curve has keys at time 0 and 2. gapMin stays below gapMax at both keys (2 against
        // 2.5, then .9 against 1.1), while steepness rises from .1 to .4.
        stage.steepness = Curve(0, .1f, 2, .4f);
        stage.gapMax = Curve(0, 2.5f, 2, 1.1f);
        stage.gapMin = Curve(0, 2f, 2, .9f);

        // A single object named ThirdPartyHelper carries all three service components, added in
        // this order.
        GameObject services = New("ThirdPartyHelper", null);
        services.AddComponent<ParseHelper>();
        services.AddComponent<MyStore>();
        services.AddComponent<ThirdPartyHelper>();

        New("NotificationHelper", null).AddComponent<NotificationHelper>();
        New("InputManager", null).AddComponent<InputManager>();
        New("FPSDisplay", null).AddComponent<FPSDisplay>();

        GameObject background = New("Background", null, typeof(MeshRenderer));
        // At z = 10 the background is 30 units in front of the camera. Clouds is its child and so
        // takes the same position.
        background.transform.position = new Vector3(0, 0, 10);
        background.GetComponent<MeshRenderer>().sharedMaterial = Material("Background");
        background.AddComponent<TextureWrap>().speed = .05f;
        GameObject clouds = New("Clouds", background.transform, typeof(MeshRenderer));
        clouds.GetComponent<MeshRenderer>().sharedMaterial = Material("Clouds");
        // Only the x part scrolls, by .01.
        clouds.AddComponent<ScrollTexture>().scrolling = new Vector2(.01f, 0);

        GameObject rig = New("Preview", null);
        // The preview rig sits 100 units below the origin and has its own camera, tagged apart
        // from the MainCamera.
        rig.transform.position = new Vector3(0, -100, 0);
        rig.AddComponent<PreviewLoop>();
        New("PreviewPad", rig.transform).tag = "PreviewPad";
        GameObject previewCamera = New("PreviewCamera", rig.transform, typeof(Camera), typeof(RenderPreviewHelper));
        previewCamera.tag = "PreviewCamera";
        New("Quad", rig.transform, typeof(MeshRenderer));
        New("Floor", rig.transform, typeof(MeshRenderer));
        // BuildShowroom looks this child up by the name "Platform", so the name must stay as it
        // is.
        New("Platform", rig.transform);
        previewCamera.AddComponent<PreviewCarousel>();

        if (showroom)
            BuildShowroom(canvas.transform, rig.transform);
    }

    /// <summary>
    /// Registers every non-UI asset under the path it is loaded from. The order matters: the
    /// helicopter materials must be registered before Helicopter loads them, and the stage
    /// materials before StagePiece loads them.
    /// </summary>
    static void BuildAssets()
    {
        // Each is stored as "Materials/Helicopter" plus the part name, the same form
        // HelicopterMaterial builds, so these five part names must match the ones it asks for.
        foreach (string name in new[] { "HelicopterBody", "HelicopterWindows", "HelicopterBlades", "HelicopterLanding", "HelicopterBackRotor" })
            Resources.Register("Materials/" + name, Material(name));
        Resources.Register("Materials/Bounce", new PhysicMaterial());
        Resources.Register("Materials/Stage/GreenFade", Material("GreenFade"));
        Resources.Register("Materials/Stage/DarkGreenFade", Material("DarkGreenFade"));
        // The render texture is 512 by 512, with a 16-bit depth buffer, half-float ARGB colour and
        // sRGB read-write.
        Resources.Register("RenderTextures/PreviewRender", new RenderTexture(512, 512, 16, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.sRGB));
        Resources.Register("Shaders/BloomEffect", new Shader());

        Resources.Register("Prefabs/Game/StagePiece", StagePiece("StagePiece", "Materials/Stage/GreenFade"));
        Resources.Register("Prefabs/Game/StagePieceDark", StagePiece("StagePieceDark", "Materials/Stage/DarkGreenFade"));

        GameObject ring = New("Ring", null);
        ring.tag = "Ring";
        RingController ringController = ring.AddComponent<RingController>();
        ringController.outerPoints = 1;
        ringController.centerPoints = 2;
        // All three boxes sit on the one ring object and stack without gaps or overlap. The middle
        // spans y -0.6 to 0.6, the top 0.6 to 1.6, and the bottom -1.6 to -0.6.
        ringController.middleCollider = Box(ring, new Vector3(0, 0, 0), new Vector3(.5f, 1.2f, 1));
        ringController.topCollider = Box(ring, new Vector3(0, 1.1f, 0), new Vector3(.5f, 1, 1));
        ringController.bottomCollider = Box(ring, new Vector3(0, -1.1f, 0), new Vector3(.5f, 1, 1));
        ringController.outerRingGameObject = New("Outer", ring.transform, typeof(MeshRenderer));
        Resources.Register("Prefabs/Game/Ring", ring);

        GameObject gem = New("Gem", null, typeof(MeshRenderer));
        gem.AddComponent<GemController>();
        Resources.Register("Prefabs/Game/Gem", gem);

        GameObject player = New("HelicopterBase", null, typeof(OnTrigger));
        player.AddComponent<Rigidbody>().useGravity = false;
        player.AddComponent<SphereCollider>().radius = .35f;
        player.AddComponent<PlayerController>();
        Resources.Register("Prefabs/Player/HelicopterBase", player);

        GameObject explosion = New("Explode 2", null);
        // With loop off, the particle system plays through once.
        explosion.AddComponent<ParticleSystem>().loop = false;
        explosion.AddComponent<ParticlePlayer>();
        Resources.Register("Prefabs/FX/Explode 2", explosion);

        // Skin prices are 0, 25 and 75. Skin registers each prefab under its GameObject's name. So
        // the airplane lands at Prefabs/Bodies/airplane in lower case, while its shop entry is
        // Customizations/Skins/Airplane.
        Skin("Copter", DefaultBody, 0, Helicopter("Copter", Color.white));
        Skin("Red Copter", "5d0e3c1b2a4f48e6b7c9d8e1f2a3b4c5", 25, Helicopter("Red Copter", new Color(.9f, .1f, .1f)));
        GameObject airplane = New("airplane", null);
        // This is a flat curve with value 1 at both -5 and 5, whereas the helicopters' curve goes
        // .5, 1 and 1.5 at -5, 0 and 5.
        airplane.AddComponent<SkinBehaviour>().rotationSpeedCurve = Curve(-5, 1, 5, 1);
        Box(New("Body", airplane.transform, typeof(MeshRenderer)), Vector3.zero, new Vector3(1.6f, .4f, .4f));
        // The body box is 1.6 long and centred, so x = -0.8 is exactly its back end.
        New("TrailHandle", airplane.transform).transform.localPosition = new Vector3(-.8f, 0, 0);
        Skin("Airplane", "8c7b6a5f4e3d4c2b9a1f0e9d8c7b6a5f", 75, airplane);

        GameObject smoke = New("Smoke", null);
        smoke.AddComponent<ParticleTrail>();
        New("Puffs", smoke.transform, typeof(ParticleSystem));
        // Trail registers its prefab by the trail name, not the GameObject name; here the two
        // agree. Trail prices are 0, 15 and 60. Torch uses TrailBehaviour where the other two use
        // ParticleTrail.
        Trail("Smoke", DefaultTrail, 0, smoke);
        GameObject slime = New("Slime", null);
        slime.AddComponent<ParticleTrail>();
        GameObject goo = New("Goo", slime.transform, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
        goo.GetComponent<ParticleSystemRenderer>().sharedMaterial = Material("Slime");
        goo.AddComponent<SlimeHelper>();
        Trail("Slime", "3f2e1d0c9b8a47f6a5e4d3c2b1a09f8e", 15, slime);
        GameObject torch = New("Torch", null);
        torch.AddComponent<TrailBehaviour>();
        New("Flame", torch.transform, typeof(ParticleSystem));
        Trail("Torch", "0a1b2c3d4e5f46a7b8c9d0e1f2a3b4c5", 60, torch);

        // Missions are numbered 1 to 3. Each id serves as both the asset name and the ID.
        Mission("first_flight", 1, "Score 10 points in one run.");
        Mission("ring_master", 2, "Fly through the centre of 5 rings in a row.");
        Mission("collector", 3, "Collect 3 gems in one run.");
    }

    /// <summary>
    /// Builds an obstacle column from two halves, Top and Bottom. Each half is tagged Obstacle,
    /// holds a 1 by 30 by 1 box and uses the given material. Both halves start at the piece's
    /// origin. The material path must already be registered, which BuildAssets does before it calls
    /// this.
    /// </summary>
    static GameObject StagePiece(string name, string material)
    {
        GameObject piece = New(name, null);
        foreach (string part in new[] { "Top", "Bottom" })
        {
            GameObject half = New(part, piece.transform, typeof(MeshRenderer));
            half.tag = "Obstacle";
            half.GetComponent<MeshRenderer>().sharedMaterial = (Material)Resources.Load(material);
            Box(half, Vector3.zero, new Vector3(1, 30, 1));
        }
        return piece;
    }

    /// <summary>
    /// Builds one helicopter body prefab: a HelicopterSkin with fixed colours and blank textures, a
    /// hull, a trail handle and a spinning rotor. Only the body colour differs between helicopters.
    /// </summary>
    static GameObject Helicopter(string name, Color body)
    {
        GameObject root = New(name, null);
        HelicopterSkin skin = root.AddComponent<HelicopterSkin>();
        skin.rotationSpeedCurve = Curve(-5, .5f, 0, 1, 5, 1.5f);
        skin.bodyColor = body;
        skin.windowColor = new Color(.12f, .12f, .12f);
        skin.landingColor = new Color(.53f, .53f, .53f);
        skin.bladeColor = new Color(.2f, .2f, .2f);
        skin.rotorColor = new Color(.3f, .3f, .3f);
        skin.deathColor = new Color(1, .5f, 0);
        skin.bodyTexture = new Texture2D { name = "body" };
        skin.bladeTexture = new Texture2D { name = "blades" };
        skin.rotorTexture = new Texture2D { name = "rotor" };

        GameObject hull = New("Body", root.transform, typeof(MeshRenderer));
        // The five material slots keep a fixed order, and Windows fills both slot 1 and slot 3.
        hull.GetComponent<MeshRenderer>().sharedMaterials = new[]
        {
            HelicopterMaterial("Body"), HelicopterMaterial("Windows"), HelicopterMaterial("Landing"),
            HelicopterMaterial("Windows"), HelicopterMaterial("Blades")
        };
        Box(hull, Vector3.zero, new Vector3(1.2f, .6f, .6f));
        // The hull box is 1.2 long and centred, so its back end is at x = -0.6, and the handle
        // sits 0.1 beyond it.
        New("TrailHandle", root.transform).transform.localPosition = new Vector3(-.7f, 0, 0);
        GameObject rotor = New("Rotor", root.transform, typeof(MeshRenderer));
        rotor.transform.localPosition = new Vector3(0, .4f, 0);
        rotor.GetComponent<MeshRenderer>().sharedMaterial = HelicopterMaterial("BackRotor");
        // The rotor sits 0.4 above the root, spins about the up axis and takes the BackRotor
        // material.
        rotor.AddComponent<SpinBehaviour>().direction = Vector3.up;
        Box(rotor, Vector3.zero, new Vector3(1.4f, .1f, .2f));
        return root;
    }

    /// <summary>
    /// part must be one of the five names registered at the start of BuildAssets.
    /// </summary>
    static Material HelicopterMaterial(string part)
    {
        return (Material)Resources.Load("Materials/Helicopter" + part);
    }

    /// <summary>
    /// Registers both the prefab and its shop entry. The entry holds that same prefab object and a
    /// blank sprite named after the skin.
    /// </summary>
    static void Skin(string name, string id, int price, GameObject prefab)
    {
        Resources.Register("Prefabs/Bodies/" + prefab.name, prefab);
        Resources.Register("Customizations/Skins/" + name, new Skin { name = name, ID = id, displayName = name, icon = Sprite(name), price = price, skin = prefab });
    }

    static void Trail(string name, string id, int price, GameObject prefab)
    {
        Resources.Register("Prefabs/Trails/" + name, prefab);
        Resources.Register("Customizations/Trails/" + name, new Trail { name = name, ID = id, displayName = name, icon = Sprite(name), price = price, trail = prefab });
    }

    static void Mission(string id, int number, string statement)
    {
        Resources.Register("Missions/" + id, new Mission { name = id, ID = id, number = number, statement = statement });
    }

    /// <summary>
    /// With a parent, the object is attached with worldPositionStays false, so it keeps its local
    /// values and any position set later is relative to that parent. Without a parent it stays at
    /// the scene root.
    /// </summary>
    static GameObject New(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        if (parent != null)
            go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Every call adds another BoxCollider, so the ring, which gets three calls, ends up with three
    /// colliders on one object.
    /// </summary>
    static BoxCollider Box(GameObject go, Vector3 center, Vector3 size)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center = center;
        box.size = size;
        return box;
    }

    static AudioSource Source(string name, Transform parent)
    {
        return New(name, parent).AddComponent<AudioSource>();
    }

    static Material Material(string name)
    {
        // The material has no shader and is known only by its name.
        return new Material((Shader)null) { name = name };
    }

    static Sprite Sprite(string name)
    {
        return new Sprite { name = name };
    }

    /// <summary>A curve through (time, value) pairs.</summary>
    static AnimationCurve Curve(params float[] pairs)
    {
        // Integer division drops an odd last value: five numbers give two keys and the fifth is
        // ignored. An empty call gives a curve with no keys.
        Keyframe[] keys = new Keyframe[pairs.Length / 2];
        for (int i = 0; i < keys.Length; i++)
            keys[i] = new Keyframe(pairs[2 * i], pairs[2 * i + 1]);
        return new AnimationCurve(keys);
    }
}
