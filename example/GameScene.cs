// Does the part of Unity's scene and prefabs for the game (scene 1): HUD, controller, map loader and every template it spawns, built in code.
using System.Collections.Generic;
using SimpleInputNamespace;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using static Make;

/// <summary>
/// Builds the game scene entirely in code: the camera, the canvas HUD, the GameControler, the
/// MapMakerWFC and the inactive templates it instantiates. Host.LoadScene calls Build for both the
/// game scene and the level scene.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Index order ties each colour to the Black, White, Blue and Yellow fields in BuildHud and to
    /// the order of the player templates in playerModels, so reordering it swaps which button goes
    /// with which template.
    /// </summary>
    static readonly string[] squad = { "Black", "White", "Blue", "Yellow" };
    /// <summary>
    /// Each colour becomes a Soldier child under the guard's ColorSoldiers holder, and each of
    /// those has its own geo/Mesh skinned renderer.
    /// </summary>
    static readonly string[] soldierColors = { "White", "Orange", "Green", "Yellow", "Blue", "Pink" };

    /// <summary>
    /// levelToWrite goes straight to the map maker: Host passes 0 for the game scene and the chosen
    /// level for the level scene. Everything is created under inactive roots and wired first; only
    /// the last step, ActivateRoots, switches the roots on.
    /// </summary>
    public static void Build(int levelToWrite)
    {
        // Holder isn't registered as a root, so ActivateRoots leaves it inactive and the templates
        // under it stay dormant.
        GameObject prefabs = Holder("Prefabs");

        GameObject cam = MainCamera();
        cam.AddComponent<cameraFollow>();
        // The controller gets this same Volume through its volume field below.
        Volume volume = cam.AddComponent<Volume>();

        GameObject canvas = Root("Canvas");
        GameObject gcObj = Root("GameControler");
        GameControler gc = gcObj.AddComponent<GameControler>();
        // Three sources sit on one Audio child, and the index fixes each role: 0 is the alert
        // theme, 1 the main theme and 2 the pickup sound.
        AudioSource[] music = Audio(gcObj, 3);
        gc.alertTheme1 = music[0];
        gc.mainTheme = music[1];
        gc.pickupSound = music[2];
        // Plays on awake in the scene.
        gc.mainTheme.Play();
        gc.CameraTransform = cam.transform;
        gc.volume = volume;
        // Created under the controller object, so it activates along with it.
        gc.ColorSoldierRoot = Obj("ColorSoldierRoot", gcObj).transform;
        // BuildHud also fills Host.joystick and Host.buttons, which PlayerTemplate reads further
        // down, so BuildHud must run before the player templates are built.
        BuildHud(canvas, gc);
        // The guards' speech bubbles are gathered under one container of the scene.
        InGameManager.GetInstance().addBubbleContainer(Root("Bubbles").transform);

        GameObject mapObj = Root("MapMakerWFC");
        MapMakerWFC map = mapObj.AddComponent<MapMakerWFC>();
        map.isPayedGame = false;
        map.loadGenerated = true;
        map.levelToWrite = levelToWrite;
        map.staticMapContainer = Obj("StaticMapContainer", mapObj).transform;
        map.staticMap = Obj("StaticMap", mapObj).transform;
        // Prefabs and the payed lists are set to empty rather than null; this scene supplies
        // geometry only through the side lists and ramps below.
        map.Prefabs = new GameObject[0];
        map.payedDefaultModels = new List<GameObject>();
        map.payedDefaultGuardsModels = new List<GameObject>();

        // Block face: a thin box lying just inside the face (local +z points into the block).
        GameObject face = Obj("Face", prefabs);
        Box(face, new Vector3(1, 1, 0.05f), new Vector3(0, 0, 0.025f));
        // The single face template fills every side-count list. FourSides lists it twice, so that
        // list differs from the others only in length.
        map.OneSide = new List<GameObject> { face };
        map.TwoSideOposite = new List<GameObject> { face };
        map.TwoSideCorner = new List<GameObject> { face };
        map.ThreeSides = new List<GameObject> { face };
        map.FourSides = new List<GameObject> { face, face };
        map.NoSides = new List<GameObject> { face };

        // Ramp rising toward local +z, from the cell's floor to its top.
        GameObject ramp = Obj("Ramp", prefabs);
        GameObject slope = Obj("Slope", ramp);
        // Pitching -45° about x makes the slope rise toward +z. Its length of 1.414, about √2, is
        // the diagonal of a unit square, so once tilted it spans 1 across and 1 up (1.414 × cos
        // 45° ≈ 1).
        slope.transform.localEulerAngles = new Vector3(-45, 0, 0);
        Box(slope, new Vector3(1, 0.05f, 1.414f), Vector3.zero);
        map.Ramps = new List<GameObject> { ramp };

        // The start effect is an empty marker template with no components.
        map.playerStartPositionEffect = Obj("StartEffect", prefabs);
        map.endGoalContainer = Goal<EndGoal>("EndContainer", prefabs);
        map.dropBodyContainer = Goal<DropGoal>("DropContainer", prefabs);
        map.cameraContainer = SecurityCameraTemplate(prefabs);
        map.grenadeContainer = Pickup("GrenadeContainer", PickupType.grenade, prefabs);
        map.KnifeContainer = Pickup("KnifeContainer", PickupType.knife, prefabs);
        map.RiffleContainer = Pickup("RiffleContainer", PickupType.riffle, prefabs);
        map.GunContainer = Pickup("GunContainer", PickupType.gun, prefabs);
        map.LaserContainer = LaserGate(prefabs);

        GameObject platform = Obj("MovingPlatform", prefabs);
        platform.AddComponent<PlatformMoveCtr>();
        // The solid slab, 1×0.2×1 centred at y −0.4, spans −0.5 to −0.3. The trigger on the next
        // line, 0.6 high and centred at −0.1, spans −0.4 to 0.2, so it overlaps the slab's top and
        // reaches 0.5 above it.
        Box(platform, new Vector3(1, 0.2f, 1), new Vector3(0, -0.4f, 0));
        Box(platform, new Vector3(1, 0.6f, 1), new Vector3(0, -0.1f, 0), true);
        map.PlatformContainer = platform;

        // Zone puts the button on Ignore Raycast. Its trigger is 2 high and centred at 0.5, so it
        // spans y −0.5 to 1.5.
        GameObject platformSwitch = Zone("PlatformButton", prefabs);
        platformSwitch.AddComponent<PlatformSwitchCtr>();
        Box(platformSwitch, new Vector3(1, 2, 1), new Vector3(0, 0.5f, 0), true);
        map.PlatformSwitchContainer = platformSwitch;

        // Spark is an empty template, shared by every player and by the guard as their
        // sparkPrefab.
        GameObject spark = Obj("Spark", prefabs);
        GameObject smoke = Obj("Smoke", prefabs);
        // Players get the smoke template as their grenadPrefab. Its 3×3×3 trigger is centred on
        // the pivot and reaches 1.5 in each direction.
        smoke.AddComponent<grenad>();
        Box(smoke, new Vector3(3, 3, 3), Vector3.zero, true);

        map.playerModels = new List<GameObject>();
        // Builds one player template per squad colour, each named after its colour, in squad
        // order.
        foreach (string color in squad) map.playerModels.Add(PlayerTemplate(color, prefabs, spark, smoke));
        map.guardModel = GuardTemplate(prefabs, spark);

        // This must stay last, because the roots wired above become active only here.
        ActivateRoots();
    }

    /// <summary>
    /// Creates every HUD element the controller references under the canvas, and registers the
    /// on-screen joystick and buttons in Host, keyed by command name.
    /// </summary>
    static void BuildHud(GameObject canvas, GameControler gc)
    {
        gc.alertText = Child<TextMeshProUGUI>("AlertText", canvas);
        gc.playerNameText = Child<TextMeshProUGUI>("PlayerName", canvas);
        gc.RunWalkBtnText = Child<TextMeshProUGUI>("Label", Obj("RunWalkBtn", canvas));
        gc.BlinkScreen = Child<Image>("BlinkScreen", canvas);
        GameObject[] btns = new GameObject[4], portraits = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            btns[i] = Obj(squad[i] + "PlayerBtn", canvas);
            // Each squad button carries the nested Action/btn/Action branch holding Label_Passive
            // and border_Passive. Host.Status finds the label by that exact path, so renaming any
            // part of it breaks the status report.
            GameObject action = Path(btns[i], "Action/btn/Action");
            Child<TextMeshProUGUI>("Label_Passive", action);
            Child<Image>("border_Passive", action);
            // Portraits are siblings of the buttons on the canvas. Status marks a button's entry
            // with * when its portrait is active.
            portraits[i] = Obj(squad[i] + "PlayerImage", canvas);
        }
        gc.BlackPlayerBtn = btns[0];
        gc.WhitePlayerBtn = btns[1];
        gc.BluePlayerBtn = btns[2];
        gc.YellowPlayerBtn = btns[3];
        gc.BlackPlayerImage = portraits[0];
        gc.WhitePlayerImage = portraits[1];
        gc.BluePlayerImage = portraits[2];
        gc.YellowPlayerImage = portraits[3];
        gc.loadingScreen = Obj("LoadingScreen", canvas);
        gc.missionCompleted = Obj("MissionCompleted", canvas);
        gc.missionFailed = Obj("MissionFailed", canvas);
        gc.retryDialog = Obj("RetryDialog", canvas);
        // One tutorial panel per training level index.
        GameObject tutorials = Obj("Tutorials", canvas);
        // The panels are named Tutorial0 to Tutorial7 and start inactive. Status reports an active
        // one as "tutorial" plus its index, so Tutorial3 shows as tutorial3.
        for (int i = 0; i < 8; i++) Obj("Tutorial" + i, tutorials).SetActive(false);
        gc.tutorialLevelTopLevel = tutorials.transform;
        gc.pickupBody = Obj("PickupBodyBtn", canvas);
        gc.pickupBodyText = Child<TextMeshProUGUI>("Label", gc.pickupBody);

        // Action buttons are shown and hidden through their grandparent panel.
        GameObject switches = Path(canvas, "SwitchActions/Buttons");
        // Each switch button's parent is Buttons and its grandparent is the SwitchActions panel,
        // which is the object Status tests for visibility.
        gc.btnSwitchOn = Obj("btnSwitchOn", switches).transform;
        gc.btnSwitchOff = Obj("btnSwitchOff", switches).transform;
        gc.btnSwitchStart = Obj("btnSwitchStart", switches).transform;
        gc.btnSwitchEnd = Obj("btnSwitchEnd", switches).transform;
        gc.btnSwitchNumber = Obj("btnSwitchNumber", switches).transform;
        // The platform number label lives inside the number button.
        gc.platformNumber = Child<TextMeshProUGUI>("Label", gc.btnSwitchNumber.gameObject);
        GameObject guardOrders = Path(canvas, "GuardActions/Buttons");
        // Stop is the only guard order stored on the controller. It is also registered as Stop
        // below, alongside Left and Right from the same panel.
        gc.btnGuardStop = Child<ButtonInputUI>("btnGuardStop", guardOrders).transform;
        // The laser and climb panels are built the same way, each with its own Actions/Buttons
        // pair.
        gc.btnLaserClose = Obj("btnLaserClose", Path(canvas, "LaserActions/Buttons")).transform;
        gc.btnClimb = Obj("btnClimb", Path(canvas, "ClimbActions/Buttons")).transform;

        // LoadScene clears the joystick and buttons before every build, so these are the only
        // registrations while this scene is loaded.
        Host.joystick = Child<Joystick>("Joystick", canvas);
        // Registers A, B, X and Y from the AButton, BButton, XButton and YButton objects.
        foreach (string b in new[] { "A", "B", "X", "Y" }) Host.buttons[b] = Child<ButtonInputUI>(b + "Button", canvas);
        Host.buttons["Stop"] = gc.btnGuardStop.GetComponent<ButtonInputUI>();
        Host.buttons["Left"] = Child<ButtonInputUI>("btnGuardLeft", guardOrders);
        Host.buttons["Right"] = Child<ButtonInputUI>("btnGuardRight", guardOrders);
    }

    // Zone triggers sit on Ignore Raycast, so they don't stop the players' aim.
    static GameObject Zone(string name, GameObject parent, float x = 0, float y = 0, float z = 0)
    {
        // The x, y and z arguments become the local position under the parent.
        GameObject zone = Obj(name, parent, x, y, z);
        zone.layer = 2;
        return zone;
    }

    /// <summary>
    /// Shared shape for the EndGoal and DropGoal zones, which differ only in the component type.
    /// Each gets a 1×2×1 trigger spanning y −0.5 to 1.5.
    /// </summary>
    static GameObject Goal<T>(string name, GameObject prefabs) where T : Component
    {
        GameObject goal = Zone(name, prefabs);
        goal.AddComponent<T>();
        Box(goal, new Vector3(1, 2, 1), new Vector3(0, 0.5f, 0), true);
        return goal;
    }

    static GameObject Pickup(string name, PickupType type, GameObject prefabs)
    {
        GameObject pickup = Zone(name, prefabs);
        // The type is the only thing that distinguishes the four pickups besides their names.
        pickup.AddComponent<WeaponPickup>().type = type;
        // The trigger is 0.6 wide and deep and 1 high, centred on the pivot.
        Box(pickup, new Vector3(0.6f, 1, 0.6f), Vector3.zero, true);
        return pickup;
    }

    static GameObject SecurityCameraTemplate(GameObject prefabs)
    {
        GameObject cam = Obj("SecurityCamera", prefabs);
        SecurityCamera sc = cam.AddComponent<SecurityCamera>();
        GameObject origin = Obj("Origin", cam);
        // Origin is pitched 45° about x relative to the camera body and becomes the camera's
        // origin point.
        origin.transform.localEulerAngles = new Vector3(45, 0, 0);
        sc.originPoint = origin.transform;
        // The mark is a separate template under prefabs, not a child of the camera, with one
        // sprite child.
        GameObject mark = Obj("Mark", prefabs);
        Child<SpriteRenderer>("Sprite", mark);
        sc.markPrefab = mark;
        sc.lineMaterial = new Material();
        sc.lineMaterialAlert = new Material();
        return cam;
    }

    static GameObject LaserGate(GameObject prefabs)
    {
        // Builds a gate with three beams, the lamp that holds the close trigger, and a guard
        // trigger, and links the opener and closer to each other.
        GameObject gate = Obj("LaserWallContainer", prefabs);
        LaserGateOpener opener = gate.AddComponent<LaserGateOpener>();
        // The beams sit at local heights 0.8, 0.3 and −0.2. Each call also fills the opener's
        // matching line renderer and particle system through its out parameters.
        opener.up = Beam("LaserUp", 0.8f, gate, out opener.lineRendererUp, out opener.particleSystemUp);
        opener.middle = Beam("LaserMiddle", 0.3f, gate, out opener.lineRendererMiddle, out opener.particleSystemMiddle);
        opener.down = Beam("LaserDown", -0.2f, gate, out opener.lineRendererDown, out opener.particleSystemDown);

        // The lamp beside the emitter: its trigger offers the close button.
        GameObject lamp = Zone("Lamp", gate, 0, 0, -1);
        LaserCloser closer = lamp.AddComponent<LaserCloser>();
        closer.targetRenderer = lamp.AddComponent<Renderer>();
        closer.LaserGateOpener = opener;
        // Same 1×2×1 trigger shape as the goals, centred at y 0.5.
        Box(lamp, new Vector3(1, 2, 1), new Vector3(0, 0.5f, 0), true);
        // From here the opener and closer reference each other.
        opener.gateCloser = closer;

        // Guards inside this trigger open the gate.
        GameObject guardTrigger = Zone("GuardTrigger", gate);
        // The 2×2×4.4 trigger centred at (0, 0.5, 2) spans x −1 to 1, y −0.5 to 1.5 and z −0.2 to
        // 4.2. That reach is a little past 4, the beams' MaxLength.
        Box(guardTrigger, new Vector3(2, 2, 4.4f), new Vector3(0, 0.5f, 2), true);
        return gate;
    }

    /// <summary>
    /// Each beam is its own child on the LaserBox layer, holding a line renderer, the laser script,
    /// a camera-mark trigger, an Effect particle child and a HitEffect child with Sparks. The line
    /// renderer and the Effect particle system are returned to the opener through the out
    /// parameters.
    /// </summary>
    static Hovl_LaserV2 Beam(string name, float y, GameObject gate, out LineRenderer line, out ParticleSystem effect)
    {
        GameObject beam = Obj(name, gate, 0, y, 0);
        beam.layer = Host.LaserBoxLayer;
        line = beam.AddComponent<LineRenderer>();
        Hovl_LaserV2 laser = beam.AddComponent<Hovl_LaserV2>();
        beam.AddComponent<laserCameraMarkTrigguer>();
        effect = Child<ParticleSystem>("Effect", beam);
        GameObject hit = Obj("HitEffect", beam);
        Child<ParticleSystem>("Sparks", hit);
        laser.HitEffect = hit;
        laser.haveCollider = true;
        laser.parentRotation = gate.transform;
        // Caps the beam length at 4. parentRotation ties the beam to the gate's transform.
        laser.MaxLength = 4;
        return laser;
    }

    // Pivot at the body centre: the controller spans 1 below and above.
    static GameObject PlayerTemplate(string color, GameObject prefabs, GameObject spark, GameObject smoke)
    {
        GameObject p = Obj(color, prefabs);
        // The template is tagged Player and placed on the player layer (13).
        p.tag = "Player";
        p.layer = Host.PlayerLayer;
        CharacterController ct = p.AddComponent<CharacterController>();
        // Height 2 centred on the pivot spans −1 to 1. That is why the feet points below sit at y
        // −1 and RayCastUp sits at the top, y 1.
        ct.height = 2;
        ct.radius = 0.3f;
        ct.center = Vector3.zero;
        ct.stepOffset = 0.3f;
        inputPlayer input = p.AddComponent<inputPlayer>();
        Player pl = p.AddComponent<Player>();
        charactareAnimController anim = p.AddComponent<charactareAnimController>();
        GameObject skin = Obj("Skin", p);
        // The Animator sits on the Skin child, which input also uses as the player skin and as the
        // body it rotates.
        anim.animator = skin.AddComponent<Animator>();
        anim.AnimatorRoot = skin.transform;
        anim.player = pl;
        anim.isPlayer = true;

        pl.input = input;
        pl.headPostion = Obj("Head", p, 0, 0.3f, 0).transform;
        pl.hipLeftPostion = Obj("HipLeft", p, -0.15f, -0.3f, 0).transform;
        pl.hipRightPostion = Obj("HipRight", p, 0.15f, -0.3f, 0).transform;
        pl.shootRayCastPostion = Obj("ShootRay", p, 0, 0.3f, 0.25f).transform;
        pl.grenadPrefab = smoke;

        // Standing up from the crouched controller (0.76 high, centred on the pivot) lifts the pivot back to 1 above the feet.
        input.standUpOffsetAdjustement = 0.62f;
        input.PlayerSkin = skin.transform;
        input.bodyToRotate = skin.transform;
        input.stranglePosition = Obj("StranglePosition", p, 0, -1, 0.6f).transform;
        input.footLeft = Obj("FootLeft", p, -0.1f, -1, 0).transform;
        input.groundPosition = Obj("GroundPosition", p, 0, -1, 0).transform;
        input.rayCastUp = Obj("RayCastUp", p, 0, 1, 0).transform;
        input.pickupSlot = Obj("PickupSlot", p, 0, 0.2f, 0.4f).transform;
        input.threwPosition = Obj("ThrewPosition", p, 0, 0.5f, 0.4f).transform;
        input.pickupBodyLocation = Obj("CarrySlot", p, 0, 0.2f, 0.1f).transform;
        input.sparkHolder = Obj("SparkHolder", p, 0, 0.3f, 0.5f).transform;
        input.sparkPrefab = spark;
        input.FastthrewModel = Obj("FastThrew", p);
        input.SlowThrewModel = Obj("SlowThrew", p);
        // Both throw models start hidden.
        input.FastthrewModel.SetActive(false);
        input.SlowThrewModel.SetActive(false);
        // Nine sources on one Audio child, with each role fixed by its index; inserting a new one
        // would shift every later role.
        AudioSource[] a = Audio(p, 9);
        input.rifleOneShot = a[0];
        input.gunOneShot = a[1];
        input.knifOneShot = a[2];
        input.kickOneShot = a[3];
        input.runningAudio = a[4];
        input.StopAudio = a[5];
        input.GoAudio = a[6];
        input.OpenComeOn = a[7];
        input.MakeItQuick = a[8];

        // Every player template gets the same joystick and button objects that BuildHud
        // registered. The dictionary indexer throws if a key such as Stop is missing.
        input.leftJoy = Host.joystick;
        input.AButton = Host.buttons["A"];
        input.BButton = Host.buttons["B"];
        input.XButton = Host.buttons["X"];
        input.YButton = Host.buttons["Y"];
        input.StopButton = Host.buttons["Stop"];
        input.TurnLeftButton = Host.buttons["Left"];
        input.TurnRightButton = Host.buttons["Right"];
        return p;
    }

    // Pivot at the feet.
    static GameObject GuardTemplate(GameObject prefabs, GameObject spark)
    {
        GameObject g = Obj("Guard", prefabs);
        CharacterController ct = g.AddComponent<CharacterController>();
        // Height 1.8 centred at 0.9 spans y 0 to 1.8 above the feet, so the eye at 1.6 sits near
        // the top.
        ct.height = 1.8f;
        ct.radius = 0.3f;
        ct.center = new Vector3(0, 0.9f, 0);
        ct.stepOffset = 0.3f;
        // The Animator goes on the guard root itself, unlike the players, whose Animator is on the
        // Skin child.
        g.AddComponent<Animator>();
        EvilGard eg = g.AddComponent<EvilGard>();
        eg.ct = ct;
        eg.eyePosition = Obj("Eye", g, 0, 1.6f, 0.1f).transform;
        eg.backPosition = Obj("Back", g, 0, 1.3f, -0.4f).transform;
        eg.playerAimAtThis = Obj("AimAtThis", g, 0, 1.2f, 0).transform;
        eg.wakeUpPostion = Obj("WakeUp", g).transform;
        eg.pathingGroup = Obj("Path", g).transform;
        eg.bubbleLocation = Obj("BubbleLocation", g, 0, 2.2f, 0).transform;
        eg.sparkHolder = Obj("SparkHolder", g, 0, 1.3f, 0.5f).transform;
        eg.sparkPrefab = spark;

        // The Body child is what rotates on death and vanishes, and it holds the root bone, the
        // geometry and both weapon points.
        GameObject body = Obj("Body", g);
        eg.DeathBodyToRotate = body.transform;
        eg.bodyToVanish = body;
        eg.rootBone = Obj("RootBone", body).transform;
        GameObject geo = Obj("Geo", body);
        eg.originalGeoRoot = geo.transform;
        eg.originalGeometrySkinnedMesh = Child<SkinnedMeshRenderer>("Mesh", geo).transform;
        eg.AimWeapon = Obj("AimWeapon", body).transform;
        eg.RestWeapon = Obj("RestWeapon", body).transform;
        GameObject colors = Obj("ColorSoldiers", g);
        foreach (string c in soldierColors) Child<SkinnedMeshRenderer>("Mesh", Obj("geo", Obj("Soldier" + c, colors)));
        eg.colorSoldier = colors.transform;

        // The bubble is a separate template under prefabs, not a child of the guard.
        GameObject bubble = Obj("Chatbubble", prefabs);
        Chatbubble3D cb = bubble.AddComponent<Chatbubble3D>();
        cb.text = Child<TextMeshProUGUI>("Text", bubble);
        cb.mark = Obj("Mark", bubble);
        eg.bubbleModel = bubble;

        // Eight sources, with roles fixed by index as for the players.
        AudioSource[] a = Audio(g, 8);
        eg.rifleOneShot = a[0];
        eg.OkiAudio = a[1];
        eg.IGoAudio = a[2];
        eg.StopAudio = a[3];
        eg.NoAudio = a[4];
        eg.HoldOn = a[5];
        eg.Coughing = a[6];
        eg.BreathDeath = a[7];

        // Inside the controller's radius however the guard turns, so rays meet the guard first; reached once the body lies free.
        GameObject pickup = Obj("guardBodyPickupTrigguer", g);
        pickup.AddComponent<guardBodyPickup>().guard = eg;
        // The box is 0.4 wide and deep, so ±0.2 around the axis, inside the 0.3 radius. It is 1.6
        // high and centred at 0.9, spanning y 0.1 to 1.7.
        Box(pickup, new Vector3(0.4f, 1.6f, 0.4f), new Vector3(0, 0.9f, 0), true);
        return g;
    }
}
