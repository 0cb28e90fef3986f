// The house around the card tables: the ghost scenes and their controller, the info popups, the
// rooms' ambient sound and effects, and the parts the player carries (footsteps, creaks, the
// curtain draft, the body turn and the controller warning). Rooms: the hall behind the start,
// the conservatory to the east, the parlour and the nursery to the west.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// RegisterPrefabs must run before Build, which loads the popup prefab; AddToPlayer must run before
/// Build for Build to switch on the curtain draft.
/// </summary>
public static class House
{
    // Volumes the laser passes through (Unity's Ignore Raycast layer).
    const int VolumeLayer = 2;
    /// <summary>
    /// The key under which the popup factory is registered and later loaded in Build; both calls
    /// must use this same string.
    /// </summary>
    const string InfoPopupPrefab = "Prefabs/UI/InfoPopup";

    // The ghost scenes by index. CardGame plays 0, 4, 7, 10, 11, 14, 16, 18 and 19 on its
    // milestones; 3, 5 and 6 play when the player comes near.
    static readonly string[] SceneNames =
    {
        "WindowGhost", "Butler", "Footman", "SwordFight", "LadyInRed", "PacingWoman", "WanderingGhast",
        "Gambler", "Maid", "Child", "FallingPortrait", "ClueHint", "Cook", "Groundskeeper", "Whisperer",
        "Twins", "Dealer", "Organist", "Cardsharp", "Widow",
    };
    /// <summary>
    /// Indices into SceneNames, so each must stay below its 20 entries; Cutscenes copies them into
    /// the controller's daydreamCutscenes list.
    /// </summary>
    static readonly int[] Milestones = { 0, 4, 7, 10, 11, 14, 16, 18, 19 };

    public static void RegisterPrefabs()
    {
        UnityHost.RegisterPrefab(InfoPopupPrefab, InfoPopup);
    }

    static GameObject InfoPopup()
    {
        GameObject g = Make.Obj("InfoPopup");
        // The label is created as a child and handed to the InfoPopup component; Show later prints
        // its text.
        g.AddComponent<InfoPopup>().label = Make.Label("Label", g.transform);
        // The hide animation ends in InfoPopupSMB.OnStateExit, which calls OnHidden.
        UnityHost.AddAnimationEvent(g.AddComponent<Animator>(), "Show=False", 0.5f, "OnHidden");
        return g;
    }

    public static void Build()
    {
        // Order matters: Cutscenes runs before Conservatory, whose glow finds the ghast figure by
        // its path under CutsceneController, and the UI controller loads the prefab
        // RegisterPrefabs registered.
        Transform house = Make.Obj("House").transform;
        Cutscenes(house);
        GameObject ui = Make.Obj("UIController", house);
        ui.tag = Tags.UIController;
        ui.AddComponent<UIController>().InfoPopupPrefab = UnityHost.LoadPrefab(InfoPopupPrefab);

        Hall(house);
        Conservatory(house);
        Parlour(house);
        Nursery(house);
        Music(house);

        // The draft looks for the house's curtains when it starts, so it waits for the house.
        GameObject player = GameObject.FindGameObjectWithTag(Tags.Player);
        // The draft is enabled only when AddToPlayer has already added it to the tagged player;
        // with no player or no draft this does nothing.
        if (player != null && player.GetComponent<CurtainPlayerDraft>() != null)
        {
            player.GetComponent<CurtainPlayerDraft>().enabled = true;
        }
    }

    public static void AddToPlayer(GameObject player, Transform head)
    {
        // One mixer carries all four surface snapshots; Show reads the current surface through
        // WoodSnapshot's mixer, which works only because all four share it.
        var mixer = new AudioMixer { name = "FootstepsMixer" };
        GameObject feet = Make.Obj("Footsteps", player.transform);
        // The source starts with the first right wood clip; the arrays below hold three variations
        // per surface and foot, named WoodStepR1 to WoodStepR3 and so on by Clips.
        Make.Sound(feet, "WoodStepR1", 0.3f);
        var steps = feet.AddComponent<Footsteps>();
        steps.m_WalkingInterval = 0.5f;
        steps.woodRightClips = Clips("WoodStepR", 3, 0.3f);
        steps.woodLeftClips = Clips("WoodStepL", 3, 0.3f);
        steps.marbleRightClips = Clips("MarbleStepR", 3, 0.3f);
        steps.marbleLeftClips = Clips("MarbleStepL", 3, 0.3f);
        steps.rugRightClips = Clips("RugStepR", 3, 0.3f);
        steps.rugLeftClips = Clips("RugStepL", 3, 0.3f);
        steps.rubbleRightClips = Clips("RubbleStepR", 3, 0.3f);
        steps.rubbleLeftClips = Clips("RubbleStepL", 3, 0.3f);
        steps.WoodSnapshot = LoadingScene.Snapshot(mixer, "Wood");
        steps.MarbleSnapshot = LoadingScene.Snapshot(mixer, "Marble");
        steps.RugSnapshot = LoadingScene.Snapshot(mixer, "Rug");
        steps.RubbleSnapshot = LoadingScene.Snapshot(mixer, "Rubble");

        GameObject creaks = Make.Obj("Creaks", player.transform);
        Make.Sound(creaks, "Creak1", 1f);
        creaks.AddComponent<OSPAudioSource>();
        var creak = creaks.AddComponent<CreakController>();
        creak.creakClip = Clips("Creak", 3, 1f);
        creak.m_WalkingInterval = 3f;

        var draft = player.AddComponent<CurtainPlayerDraft>();
        // Two empty slots for the hall's two curtains; the draft stays disabled until Build
        // enables it once the house and its curtains exist.
        draft.curtains = new CurtainSetUp[2];
        draft.maxDist = 3f;
        draft.velocityModifier = 0.5f;
        draft.enabled = false;

        var turn = player.AddComponent<CustomMovementController>();
        turn.head = head.gameObject;
        turn.rotationSpeed = 30f;

        // Parented to the head 0.6 in front of it, so the warning moves with the view.
        GameObject warning = Make.Obj("ControllerDisconnectWarning", head, new Vector3(0, 0, 0.6f));
        var disconnect = warning.AddComponent<ControllerDisconnectWarning>();
        disconnect.iconGraphic = Make.Picture("ControllerIcon", warning.transform);
        disconnect.background = Make.Picture("Background", warning.transform);
    }

    // ---- the ghost scenes ----

    static void Cutscenes(Transform house)
    {
        // Every scene is made with the same defaults, then a few are changed by index, and all are
        // deactivated at the end. These indices must match SceneNames: 3 SwordFight, 5
        // PacingWoman, 6 WanderingGhast, 10 FallingPortrait, 14 Whisperer.
        var controller = Make.Obj("CutsceneController", house).AddComponent<CutsceneController>();
        controller.ghostMaterial = Make.Mat("Ghost");
        // A pale blue tint with alpha 0.4 is set on the one ghost material the controller shares
        // among scenes.
        controller.ghostMaterial.color = new Color(0.8f, 0.9f, 1f, 0.4f);
        controller.ghostMaterial.SetFloat("_Glossiness", 0.6f);
        controller.ghostMaterial.SetFloat("_Metallic", 0.3f);
        controller.daydreamCutscenes = new List<int>(Milestones);
        controller.cutscenes = new List<Cutscene>();
        // Positions follow x = (i - 9.5) * 0.8, so index 0 stands at -7.6 and index 19 at 7.6,
        // evenly spaced and centred on 0 at z = 8; the scenes set off below are moved afterwards.
        for (int i = 0; i < SceneNames.Length; i++)
        {
            // The milestone scenes stand along the card room's far wall.
            GameObject g = Make.Obj(SceneNames[i], controller.transform, new Vector3((i - 9.5f) * 0.8f, 0, 8));
            var scene = g.AddComponent<Cutscene>();
            scene.duration = 8f;
            // Each scene gets a Figure child whose renderer uses a material named after the scene;
            // later code finds this child by the name "Figure", and ShowScene reads the alpha of
            // the first renderer.
            Make.Obj("Figure", g.transform).AddComponent<SkinnedMeshRenderer>().sharedMaterials = new[] { Make.Mat(SceneNames[i]) };
            controller.cutscenes.Add(scene);
        }

        // Two duellists in the conservatory, while the player stands near them.
        Cutscene sword = controller.cutscenes[3];
        // Moved into the conservatory, whose floor spans x 6.5 to 11.5 and z -8.5 to -3.5, so the
        // duel stands on it.
        sword.transform.position = new Vector3(9, 0, -7);
        sword.proximityTrigger = true;
        sword.distanceVector = new Vector3(2.5f, 0, 0);
        // Shorter than the 8 every scene got in the loop.
        sword.duration = 6f;

        // A woman pacing the corridor, once the player is well into the nursery.
        Cutscene woman = controller.cutscenes[5];
        woman.transform.position = new Vector3(-9, 0, -5);
        woman.distanceTrigger = true;
        // Both offsets lie on the same diagonal: (-1.5, 0, -1.5) is about 2.1 long and the maximum
        // (-6, 0, -6) about 8.5.
        woman.distanceVector = new Vector3(-1.5f, 0, -1.5f);
        woman.hasMaxDistance = true;
        woman.maxDistanceVector = new Vector3(-6, 0, -6);
        // Zero duration here and for the ghast, instead of the loop's 8.
        woman.duration = 0;
        GameObject pivot = Make.Obj("Woman", woman.transform);
        pivot.transform.localRotation = Quaternion.Euler(0, 45, 0);
        var pacing = pivot.AddComponent<WalkinWoman>();
        pacing.ladyParent = woman.transform.Find("Figure").gameObject;
        // The figure moves under the pivot with worldPositionStays false, so it keeps its local
        // placement and follows the pivot's rotation; the pivot starts at 45° and WalkinWoman gets
        // the range 10 to 80 at velocity 30.
        pacing.ladyParent.transform.SetParent(pivot.transform, false);
        pacing.startAngle = 10;
        pacing.endAngle = 80;
        pacing.angularVelocity = 30;

        // A ghast roaming the hall while the player is at its far end.
        Cutscene ghast = controller.cutscenes[6];
        ghast.transform.position = new Vector3(0, 0, -3);
        ghast.distanceTrigger = true;
        // (1.06, 0, -1.06) is about 1.5 long and the maximum (3.54, 0, -3.54) about 5.0, both on
        // the same diagonal.
        ghast.distanceVector = new Vector3(1.06f, 0, -1.06f);
        ghast.distanceDelay = 1f;
        ghast.hasMaxDistance = true;
        ghast.maxDistanceVector = new Vector3(3.54f, 0, -3.54f);
        ghast.duration = 0;
        // The roaming component goes on the figure, the object the conservatory glow tracks and
        // ShowScene reports by position.
        var roaming = ghast.transform.Find("Figure").gameObject.AddComponent<WanderingGhast>();
        roaming.speed = 2;
        roaming.range = 4;
        roaming.restartTime = 8;

        // A portrait that fades rather than a ghost, and a whisperer at the player's shoulder.
        Cutscene portrait = controller.cutscenes[10];
        portrait.ghostMaterialSwap = false;
        portrait.fadeOut = true;
        GameObject frame = portrait.transform.Find("Figure").gameObject;
        // DestroyImmediate removes the skinned renderer at once, before Make.Mesh adds its own, so
        // the frame never carries both; a deferred Destroy would keep the old one until the end of
        // the frame.
        Object.DestroyImmediate(frame.GetComponent<SkinnedMeshRenderer>());
        Make.Mesh(frame);
        // Index 14 is the Whisperer, which is also one of the milestones.
        controller.cutscenes[14].attachToPlayer = true;

        foreach (Cutscene scene in controller.cutscenes)
        {
            // Deactivated only after all setup, so every scene starts hidden; ShowScene calls a
            // playing scene that is inactive "gone, waiting to play again".
            scene.gameObject.SetActive(false);
        }
    }

    // ---- rooms ----

    // The hall behind the start: the rug, the note, the chandelier, the candles, the windows'
    // curtains and the wind, the doorway drapes, the raven's fireplace, the whisper and the bust.
    static void Hall(Transform house)
    {
        Room("Hall", house, new Vector3(0, 0, -8));
        Floor("HallRug", house, new Vector3(0, 0, -4.25f), new Vector3(2, 0.2f, 2.5f), floorMaterial.FloorTypes.Rug);
        // Approach mode makes Spawn build a trigger volume the player walks into rather than a
        // plain box.
        Spawn("HallNote", house, new Vector3(0, 1, -8), new Vector3(1.5f, 2, 1.5f), InfoPopupSpawn.TriggerMode.Approach,
            "A note pinned by the door: the players never finished their last game.");

        // The shuffle of cards by the start, each time the player steps there.
        GameObject shuffle = Volume("CardShuffle", house, new Vector3(0, 0.5f, -2), new Vector3(1.5f, 1, 1.5f), true);
        Make.Sound(shuffle, "Shuffle1", 1.5f);
        shuffle.AddComponent<SoundTrigger>();
        shuffle.AddComponent<SwitchCardSound>().cardSounds = Clips("Shuffle", 3, 1.5f);

        GameObject chandelier = Make.Obj("Chandelier", house, new Vector3(0, 3, -5));
        // Gravity is off, so the chandelier does not fall from its position.
        chandelier.AddComponent<Rigidbody>().useGravity = false;
        foreach (string part in new[] { "beads1", "beads2", "pyramid1", "arm" })
        {
            Make.Obj(part, chandelier.transform).AddComponent<HingeJoint>();
        }
        var sway = chandelier.AddComponent<ChandelierController>();
        sway.speed = 1;
        sway.rotBound = 4;
        sway.changeFrequency = 3;

        GameObject candles = Make.Obj("Candelabra", house, new Vector3(1.5f, 1, -5));
        // This source is also handed to the raven's ExtinguishSound below.
        AudioSource candle = Make.Sound(candles, "CandleCrackle", 4f);
        var flames = candles.AddComponent<CandleController>();
        flames.flames = new List<GameObject>();
        for (int i = 1; i <= 4; i++)
        {
            // Offsets i * 0.1 - 0.25 put the four flames at x -0.15, -0.05, 0.05 and 0.15, centred
            // on the candelabra; ShowAmbience counts how many are active.
            flames.flames.Add(Make.Obj("Flame" + i, candles.transform, new Vector3(i * 0.1f - 0.25f, 0.3f, 0)));
        }
        Make.Mesh(Make.Obj("CandleGlow", candles.transform, new Vector3(0, 0.4f, 0))).gameObject.AddComponent<facingbillboard>();

        Curtains(house);

        // Unlike the other hall volumes, the drapes get a box with trigger false.
        GameObject drapes = Volume("DoorwayDrapes", house, new Vector3(0, 1.25f, -6.5f), new Vector3(2, 2.5f, 0.2f), false);
        drapes.AddComponent<ClothSound>();
        Make.Sound("Drapes", drapes.transform, 1.5f);

        GameObject raven = Make.Obj("Raven", house, new Vector3(-2, 1, -7));
        var flight = raven.AddComponent<RavenController>();
        flight.ravenAnimator = raven.AddComponent<Animator>();
        flight.flapSound = Make.Sound("Flap", raven.transform, 1f);
        flight.scareDistance = 3;
        flight.fireplaceLingerMinTime = 40;
        flight.fireplaceLingerMaxTime = 60;
        flight.conservatoryLingerMinTime = 15;
        flight.conservatoryLingerMaxTime = 30;
        // Its flight to the conservatory passes the candles and blows one out.
        var extinguish = raven.AddComponent<ExtinguishSound>();
        extinguish.candleSound = candle;
        extinguish.extinguish = Make.Clip("Extinguish", 1f);
        // Registers an event on the raven's animator under inConservatory=True at 0.6 that calls
        // BlowOut; ShowAmbience reads the same inConservatory bool to say where the raven is.
        UnityHost.AddAnimationEvent(flight.ravenAnimator, "inConservatory=True", 0.6f, "BlowOut");

        GameObject whisper = Make.Obj("Whisper", house, new Vector3(0, 1.5f, -5));
        Make.Sound(whisper, "Whisper", 2f);
        whisper.AddComponent<OSPAudioSource>();
        whisper.AddComponent<Whisper>().stagger = 45;

        // A bust by the wall, looking across the hall; its head turns after the player.
        GameObject bust = Make.Obj("Bust", house, new Vector3(-2.5f, 1.4f, -5));
        // Turned 90° about the vertical so its forward points along +x, across the hall from x
        // -2.5.
        bust.transform.rotation = Quaternion.Euler(0, 90, 0);
        bust.AddComponent<HeadTrack>().headAnimator = Make.Obj("Head", bust.transform).AddComponent<Animator>();
    }

    static void Curtains(Transform house)
    {
        var manager = Make.Obj("CurtainManager", house, new Vector3(0, 2, -4)).AddComponent<CurtainManager>();
        // One mixer carries both the blowing and the stopping snapshots.
        var mixer = new AudioMixer { name = "WindMixer" };
        manager.windMixer = mixer;
        manager.windBlowing = LoadingScene.Snapshot(mixer, "WindBlowing");
        manager.windStop = LoadingScene.Snapshot(mixer, "WindStop");
        manager.windSource = Make.Child<WindZone>("Wind", house, new Vector3(10, 3, -6));
        manager.water = Make.Child<WaterBasic>("Pond", house, new Vector3(11, 0, -9));
        // Each min and max pair bounds one value: turbulence 0.2 to 1.5, main 0.2 to 1, water
        // speed 0.5 to 2, blow time 8 to 15 and sleep time 10 to 20.
        manager.minTurbulence = 0.2f;
        manager.maxTurbulence = 1.5f;
        manager.turbulenceModifier = 3;
        manager.minMain = 0.2f;
        manager.maxMain = 1;
        manager.minWaterSpeed = 0.5f;
        manager.maxWaterSpeed = 2;
        manager.smooth = 0.5f;
        manager.waterModifier = 1;
        manager.minBlowTime = 8;
        manager.maxBlowTime = 15;
        manager.minSleepTime = 10;
        manager.maxSleepTime = 20;
        // Only the left curtain is touchable; ShowAmbience reads curtains[0], so its sway and
        // draft report is about this one.
        manager.curtains = new[]
        {
            Curtain("WindowLeft", house, new Vector3(-2, 2, -4), true),
            Curtain("WindowRight", house, new Vector3(2, 2, -4), false),
        };
        // A tieback the touchable curtain collides with.
        GameObject tieback = Make.Obj("Tieback", house, new Vector3(-2.5f, 2.6f, -4));
        // Tagged CurtainCollider and put on the volume layer, which the laser passes through.
        tieback.tag = "CurtainCollider";
        tieback.layer = VolumeLayer;
        tieback.AddComponent<CapsuleCollider>();

        var loopMixer = new AudioMixer { name = "CurtainMixer" };
        GameObject rings = Make.Obj("CurtainSound", house, new Vector3(0, 2.5f, -4));
        Make.Sound(rings, "CurtainRings1", 2f);
        var sound = rings.AddComponent<CurtainSound>();
        // Three ring variations, the first matching the source's starting clip; the loop snapshots
        // use their own mixer.
        sound.curtainSounds = Clips("CurtainRings", 3, 2f);
        sound.curtainLoopOn = LoadingScene.Snapshot(loopMixer, "CurtainLoopOn");
        sound.curtainLoopOff = LoadingScene.Snapshot(loopMixer, "CurtainLoopOff");
        // A separate looping source on its own child, apart from the ring sounds.
        Make.Sound("CurtainLoop", rings.transform, 4f).loop = true;
    }

    static Curtain Curtain(string name, Transform house, Vector3 rod, bool touchable)
    {
        // Builds name, then a Curtain child 1 below the rod point, and hangs the cloth on that
        // child.
        GameObject g = Make.Obj("Curtain", Make.Obj(name, house, rod).transform, new Vector3(0, -1, 0));
        // Three empty capsule collider slots on the cloth.
        g.AddComponent<Cloth>().capsuleColliders = new CapsuleCollider[3];
        var setUp = g.AddComponent<CurtainSetUp>();
        setUp.smooth = 1;
        setUp.touchableDrapes = touchable;
        // The entry pairs the setup with force bounds (0.2, 0, 1) to (1, 0, 3) and random bounds
        // 0.2 to 1 on each axis; Curtains puts both entries in the manager.
        return new Curtain
        {
            curtainSetUp = setUp,
            forceMin = new Vector3(0.2f, 0, 1),
            forceMax = new Vector3(1, 0, 3),
            randMin = new Vector3(0.2f, 0.2f, 0.2f),
            randMax = new Vector3(1, 1, 1),
        };
    }

    // The conservatory to the east: the marble floor, the duel, the chair, the trees outside,
    // the pond's mist, the dripping roof and the moon.
    static void Conservatory(Transform house)
    {
        Room("Conservatory", house, new Vector3(9, 0, -6));
        Floor("ConservatoryFloor", house, new Vector3(9, 0, -6), new Vector3(5, 0.2f, 5), floorMaterial.FloorTypes.Marble);

        // A box with trigger false and a rigidbody without gravity; ShowTouched reports the chair
        // while it is kinematic or moving.
        GameObject chair = Volume("Chair", house, new Vector3(9, 0.5f, -4), new Vector3(0.6f, 1, 0.6f), false);
        chair.AddComponent<Rigidbody>().useGravity = false;
        var push = chair.AddComponent<LargeObjectPush>();
        push.furnitureSoundObject = Make.Obj("ScrapeSounds", chair.transform);
        for (int i = 1; i <= 3; i++)
        {
            // Three scrape sources under ScrapeSounds, the object that also gets
            // MoveFurnitureSound.
            Make.Sound("Scrape" + i, push.furnitureSoundObject.transform, 1.5f);
        }
        push.furnitureSoundObject.AddComponent<MoveFurnitureSound>();

        GameObject trees = Make.Obj("Trees", house, new Vector3(13, 2, -6));
        for (int i = 1; i <= 3; i++)
        {
            Make.Sound("Rustle" + i, trees.transform, 6f);
        }
        // Three rustle sources sit under the trees object before TreesRustle is added.
        trees.AddComponent<TreesRustle>();

        GameObject mist = Make.Obj("Mist", house, new Vector3(11, 0.3f, -9));
        Make.Mesh(mist);
        mist.AddComponent<DriftingUVs>();

        GameObject drip = Make.Obj("Drip", house, new Vector3(8, 2.5f, -8));
        Make.Sound(drip, "Drip", 1f);
        drip.AddComponent<OSPAudioSource>();
        var dripping = drip.AddComponent<StaggeredSoundTriggers>();
        dripping.random = true;
        dripping.minTime = 20;
        // random is on, with times from 20 to 40.
        dripping.maxTime = 40;

        GameObject moon = Make.Obj("Moon", house, new Vector3(14, 6, -6));
        Make.Mesh(moon);
        moon.AddComponent<BillboardFront>();

        GameObject glow = Make.Obj("GhastGlow", house);
        glow.AddComponent<Light>();
        // Found by path, which needs Cutscenes to have run and the names WanderingGhast and Figure
        // unchanged; otherwise Find returns null and this line throws.
        glow.AddComponent<TrackObject>().target = house.Find("CutsceneController/WanderingGhast/Figure").gameObject;
    }

    // The parlour to the west: the piano and its plaque, the heart under the floor, the desk,
    // the portrait, the gramophone and the controls poster.
    static void Parlour(Transform house)
    {
        Room("Parlour", house, new Vector3(-12, 0, -2));
        Floor("ParlourFloor", house, new Vector3(-12, 0, -2), new Vector3(5, 0.2f, 5), floorMaterial.FloorTypes.Wood);

        // A trigger volume; SwitchMelody gets PianoMelody1 to PianoMelody3, the first matching the
        // source's starting clip.
        GameObject piano = Volume("Piano", house, new Vector3(-12, 0.5f, 0), new Vector3(2, 1, 1.5f), true);
        Make.Sound(piano, "PianoMelody1", 6f);
        piano.AddComponent<SoundTrigger>();
        piano.AddComponent<PianoControl>();
        piano.AddComponent<SwitchMelody>().melodies = Clips("PianoMelody", 3, 6f);
        // Select mode: Spawn makes a plain object with its own box instead of a trigger volume.
        Spawn("Plaque", house, new Vector3(-12, 1.2f, 0.9f), new Vector3(0.4f, 0.2f, 0.1f), InfoPopupSpawn.TriggerMode.Select,
            "The piano was the lady's; it still plays when someone comes near.");

        GameObject heart = Make.Obj("Heart", house, new Vector3(-13.5f, 0.05f, -3.5f));
        Make.Box(heart, new Vector3(0.5f, 0.1f, 0.5f));
        // Loops from volume 0.3; ShowTouched calls the heart loud once its volume reaches
        // maxVolume 1.
        AudioSource beat = Make.Sound(heart, "Heartbeat", 1f, true);
        beat.loop = true;
        beat.volume = 0.3f;
        var pulse = heart.AddComponent<Heart>();
        pulse.audioSource = beat;
        pulse.maxVolume = 1;

        GameObject desk = Make.Obj("Desk", house, new Vector3(-10.5f, 0, -3.5f));
        Animator deskAnim = desk.AddComponent<Animator>();
        Make.Sound("PickupSound", desk.transform, 1f);
        Make.Sound("RollSound", desk.transform, 2f);
        Make.Sound("CollideSound", desk.transform, 1f);
        var things = desk.AddComponent<BreakableObjectSound>();
        things.pickupSounds = Clips("InkwellLift", 2, 1f);
        things.rollSounds = Clips("InkwellRoll", 1, 2f);
        things.intactSounds = Clips("InkwellSetDown", 1, 1f);
        things.breakSounds = Clips("InkwellBreak", 2, 1f);
        // Opening the drawer lifts the inkwell on the desk; closing it sets the inkwell down.
        UnityHost.AddAnimationEvent(deskAnim, "open=True", 0.3f, "PlayPickup");
        UnityHost.AddAnimationEvent(deskAnim, "open=False", 0.5f, "PlayFallIntact");
        GameObject drawer = Make.Obj("Drawer", desk.transform, new Vector3(0, 0.75f, 0));
        Make.Box(drawer, new Vector3(0.6f, 0.2f, 0.5f));
        Make.Mesh(drawer, Make.Mat("Drawer", "_RimColor"));
        // The drawer holds the desk's animator, the one the events above are registered on.
        drawer.AddComponent<DrawerOpen>().deskAnim = deskAnim;

        // The portrait tells of itself when the laser first falls on it.
        GameObject portrait = Make.Obj("Portrait", house, new Vector3(-14.5f, 1.8f, -2));
        Make.Box(portrait, new Vector3(0.1f, 0.8f, 0.6f));
        // A child of the portrait, 0.1 out along x, with its own box the size of the portrait's.
        Spawn("PortraitGaze", portrait.transform, new Vector3(0.1f, 0, 0), new Vector3(0.1f, 0.8f, 0.6f), InfoPopupSpawn.TriggerMode.LookAt,
            "The lady of the house. Her eyes follow whoever plays at her tables.");

        GameObject gramophone = Make.Obj("Gramophone", house, new Vector3(-14, 1, 0));
        var sync = gramophone.AddComponent<MusicSync>();
        // Both sources last 120 and loop; the music is the master and the crackle the slave.
        sync.master = Make.Sound("GramophoneMusic", gramophone.transform, 120f);
        sync.slave = Make.Sound("GramophoneCrackle", gramophone.transform, 120f);
        sync.master.loop = true;
        sync.slave.loop = true;

        GameObject poster = Make.Obj("ControlsPoster", house, new Vector3(-10, 1.5f, 0.5f));
        Material art = Make.Mat("ControlsPoster");
        // The material starts with GamepadControls; DeviceTextureSwap gets the renderer and
        // DaydreamControls, and ShowAmbience prints whichever texture name the shared material
        // holds.
        art.mainTexture = new Texture2D(512, 512) { name = "GamepadControls" };
        var swap = poster.AddComponent<DeviceTextureSwap>();
        swap.targetRenderer = Make.Mesh(poster, art);
        swap.replacementTexture = new Texture2D(512, 512) { name = "DaydreamControls" };
    }

    // The nursery behind the parlour: the crying that starts when the player lingers, and the
    // pacing woman in the corridor.
    static void Nursery(Transform house)
    {
        Room("Nursery", house, new Vector3(-12, 0, -8));
        Floor("NurseryFloor", house, new Vector3(-12, 0, -8), new Vector3(5, 0.2f, 5), floorMaterial.FloorTypes.Wood);
        // A 3 by 2 by 3 trigger volume centred on the nursery; timeToCry is 3.
        GameObject crying = Volume("Crying", house, new Vector3(-12, 1, -8), new Vector3(3, 2, 3), true);
        Make.Sound(crying, "Crying", 8f);
        crying.AddComponent<OSPAudioSource>();
        crying.AddComponent<CryingTrigger>().timeToCry = 3;
    }

    // The card room's music layer, the music box tunes and the music keys.
    static void Music(Transform house)
    {
        MusicController music = Object.FindObjectOfType<MusicController>();
        // Uses the mixer behind the MusicController's calm snapshot when there is one, so the card
        // layer snapshots share it; otherwise a new mixer is made.
        AudioMixer mixer = music != null ? music.calm.audioMixer : new AudioMixer { name = "MusicMixer" };
        GameObject cards = Make.Obj("CardRoomSounds", house);
        var layers = cards.AddComponent<PlayingCardsSoundController>();
        layers.startSound = Make.Sound("SitDownSound", cards.transform, 1f);
        layers.endSound = Make.Sound("StandUpSound", cards.transform, 1f);
        layers.extraMusicLayer = LoadingScene.Snapshot(mixer, "CardsLayer");
        layers.regularMusicLayer = LoadingScene.Snapshot(mixer, "MusicRegular");

        GameObject box = Make.Obj("MusicBox", house, new Vector3(-13, 1, 1));
        var toggle = box.AddComponent<MusicToggle>();
        toggle.orch = Make.Sound("Orchestra", box.transform, 60f);
        toggle.violin = Make.Sound("Violin", box.transform, 60f);
        toggle.piano = Make.Sound("PianoDuet", box.transform, 60f);
        Make.Obj("MusicKeys", house).AddComponent<testMusic>();
    }

    // ---- parts ----

    static void Room(string name, Transform house, Vector3 position)
    {
        // standingOnly is set on the area MainScene.Area returns.
        MainScene.Area(name, position, null, house).standingOnly = true;
    }

    static void Floor(string name, Transform house, Vector3 center, Vector3 size, floorMaterial.FloorTypes type)
    {
        // Floors are always trigger volumes, each tagged with its surface type.
        Volume(name, house, center, size, true).AddComponent<floorMaterial>().floorType = type;
    }

    static GameObject Volume(string name, Transform house, Vector3 center, Vector3 size, bool trigger)
    {
        // Every volume sits on VolumeLayer; trigger chooses between a trigger box and a solid one.
        GameObject g = Make.Obj(name, house, center);
        g.layer = VolumeLayer;
        Make.Box(g, size, trigger);
        return g;
    }

    static void Spawn(string name, Transform house, Vector3 position, Vector3 size, InfoPopupSpawn.TriggerMode mode, string text)
    {
        // Approach popups need a trigger volume the player enters; Select and LookAt popups get a
        // plain object that keeps its own layer, with a box from Make.Box's two-argument form.
        bool approach = mode == InfoPopupSpawn.TriggerMode.Approach;
        GameObject g = approach ? Volume(name, house, position, size, true) : Make.Obj(name, house, position);
        if (!approach)
        {
            Make.Box(g, size);
        }
        var spawn = g.AddComponent<InfoPopupSpawn>();
        spawn.triggerMode = mode;
        spawn.text = text;
    }

    static AudioClip[] Clips(string name, int count, float seconds)
    {
        // Names run from 1, so Clips("Shuffle", 3, 1.5f) gives Shuffle1, Shuffle2 and Shuffle3,
        // each 1.5 long; count 0 gives an empty array.
        return Enumerable.Range(1, count).Select(i => Make.Clip(name + i, seconds)).ToArray();
    }

    // ---- what the player sees and hears ----

    // What the player brought about; with the log on, also the house's own stirring: what sounds,
    // the candles, the wind, the raven and the moving things.
    public static void Show(TextWriter o)
    {
        // Prints in a fixed order: playing scenes, popups, the controller warning, the footstep
        // surface, music, what the player changed, then the ambient report when the log command
        // has turned LogMedia on; each part prints nothing when its objects are absent.
        CutsceneController scenes = Object.FindObjectOfType<CutsceneController>();
        if (scenes != null)
        {
            for (int i = 0; i < scenes.cutscenes.Count; i++)
            {
                ShowScene(o, i, scenes.cutscenes[i]);
            }
        }
        foreach (InfoPopup popup in Object.FindObjectsOfType<InfoPopup>())
        {
            // A popup whose Show bool is false is still listed, as closing, until its hide
            // animation ends.
            o.WriteLine((popup.GetComponent<Animator>().GetBool("Show") ? "Popup: " : "Popup closing: ") + popup.label.text);
        }
        foreach (ControllerDisconnectWarning warning in Object.FindObjectsOfType<ControllerDisconnectWarning>())
        {
            // The warning prints only while its background is active, with that background's alpha
            // to two decimals.
            if (warning.background.gameObject.activeSelf)
            {
                o.WriteLine("Controller disconnected warning (alpha " + warning.background.color.a.ToString("0.00") + ")");
            }
        }
        foreach (Footsteps steps in Object.FindObjectsOfType<Footsteps>())
        {
            // Asks UnityHost for the mixer's current snapshot; its name is lowercased, so Marble
            // prints as marble.
            AudioMixerSnapshot surface = UnityHost.Snapshot(steps.WoodSnapshot.audioMixer);
            if (surface != null)
            {
                o.WriteLine("Footsteps: " + surface.name.ToLowerInvariant());
            }
        }
        ShowMusic(o);
        ShowTouched(o);
        if (UnityHost.LogMedia)
        {
            ShowAmbience(o);
        }
    }

    static void ShowScene(TextWriter o, int index, Cutscene scene)
    {
        // Scenes that are not playing print nothing.
        if (!scene.IsPlaying)
        {
            return;
        }
        // Inactive children are searched too, so a hidden scene still finds its renderer; its
        // alpha is printed only while the scene object is active.
        Renderer figure = scene.GetComponentsInChildren<Renderer>(true).FirstOrDefault();
        string state = !scene.gameObject.activeSelf ? "gone, waiting to play again" : scene.IsStopping ? "fading out" : "playing";
        // A line reads, for example, "Cutscene 3 SwordFight: fading out (play 2)"; the play count
        // shows only from the second play on.
        string line = "Cutscene " + index + " " + scene.name + ": " + state
            + (scene.PlayCount > 1 ? " (play " + scene.PlayCount + ")" : "")
            + (figure != null && scene.gameObject.activeSelf ? ", alpha " + figure.sharedMaterial.color.a.ToString("0.00") : "");
        foreach (WanderingGhast g in scene.GetComponentsInChildren<WanderingGhast>())
        {
            line += ", figure at " + Place(g.transform.position);
        }
        foreach (WalkinWoman w in scene.GetComponentsInChildren<WalkinWoman>())
        {
            // The angle is the world yaw of the pivot that carries WalkinWoman.
            line += ", figure turned " + w.transform.eulerAngles.y.ToString("0") + "°";
        }
        o.WriteLine(line);
    }

    static void ShowMusic(TextWriter o)
    {
        MusicController music = Object.FindObjectOfType<MusicController>();
        if (music == null)
        {
            return;
        }
        // The first of the main and loading sources that is playing, or "silent" when neither is.
        AudioSource track = new[] { music.mainSource, music.loadingSource }.FirstOrDefault(s => s.isPlaying);
        // The mix name is added only when the calm snapshot has a mixer and UnityHost returns a
        // current snapshot for it.
        AudioMixerSnapshot mix = music.calm.audioMixer != null ? UnityHost.Snapshot(music.calm.audioMixer) : null;
        o.WriteLine("Music: " + (track != null ? track.clip.name : "silent") + (mix != null ? ", mix " + mix.name : ""));
    }

    // What the player's looks, touches and steps have changed.
    static void ShowTouched(TextWriter o)
    {
        foreach (Heart heart in Object.FindObjectsOfType<Heart>())
        {
            // A heart is listed only once its volume has reached maxVolume.
            if (heart.audioSource.volume >= heart.maxVolume)
            {
                o.WriteLine(heart.name + ": beating loud");
            }
        }
        foreach (DrawerOpen drawer in Object.FindObjectsOfType<DrawerOpen>())
        {
            if (drawer.deskAnim.GetBool("open"))
            {
                o.WriteLine("Desk drawer: open");
            }
        }
        foreach (SwitchMelody piano in Object.FindObjectsOfType<SwitchMelody>())
        {
            AudioSource melody = piano.GetComponent<AudioSource>();
            // A piano is listed while it plays or once its clip has moved past the first melody,
            // naming what plays or plays next.
            if (melody.isPlaying || melody.clip != piano.melodies[0])
            {
                o.WriteLine(piano.name + ": " + (melody.isPlaying ? "playing " : "next plays ") + melody.clip.name);
            }
        }
        foreach (LargeObjectPush chair in Object.FindObjectsOfType<LargeObjectPush>())
        {
            Rigidbody body = chair.GetComponent<Rigidbody>();
            // A kinematic chair prints "held still"; otherwise its speed is printed to one decimal
            // while it moves.
            if (body.isKinematic || body.velocity != Vector3.zero)
            {
                o.WriteLine(chair.name + ": " + (body.isKinematic ? "held still" : "pushed (speed " + body.velocity.magnitude.ToString("0.0") + ")"));
            }
        }
        foreach (CustomMovementController body in Object.FindObjectsOfType<CustomMovementController>())
        {
            // Signed maps the head's 0 to 360 yaw to -180 to 180, so 350 becomes -10 and a turn
            // either way compares against rotationThreshhold by its size.
            float look = Signed(body.head.transform.localEulerAngles.y);
            if (Mathf.Abs(look) > body.rotationThreshhold)
            {
                o.WriteLine("Head turned " + look.ToString("0") + "°, body turning, at " + body.transform.eulerAngles.y.ToString("0") + "°");
            }
        }
        foreach (LightTween tween in Object.FindObjectsOfType<LightTween>())
        {
            // Every LightTween is printed each time, with its light's intensity to two decimals.
            o.WriteLine("Light " + tween.name + ": intensity " + tween.light.intensity.ToString("0.00"));
        }
    }

    static void ShowAmbience(TextWriter o)
    {
        GameObject house = GameObject.Find("House");
        // Only sources under the House object count; each is formatted by Sound.
        string[] playing = house == null ? new string[0] : house.GetComponentsInChildren<AudioSource>().Where(s => s.isPlaying).Select(Sound).ToArray();
        if (playing.Length > 0)
        {
            o.WriteLine("Sounds: " + string.Join(", ", playing));
        }
        foreach (CandleController candles in Object.FindObjectsOfType<CandleController>())
        {
            o.WriteLine("Candles: " + candles.flames.Count(f => f.activeSelf) + " of " + candles.flames.Count + " lit");
        }
        foreach (CurtainManager wind in Object.FindObjectsOfType<CurtainManager>())
        {
            CurtainSetUp curtain = wind.curtains[0].curtainSetUp;
            // CurtainSetUp.blow is read as one static value, not per curtain; the sway and draft
            // parts come from the first curtain only.
            o.WriteLine("Wind: " + (CurtainSetUp.blow ? "blowing" : "dropping") + " (turbulence " + wind.windSource.windTurbulence.ToString("0.00")
                + "), curtain sway " + curtain.GetComponent<Cloth>().externalAcceleration.magnitude.ToString("0.00")
                + ", pond speed " + wind.water.speedFactor.ToString("0.00")
                + (curtain.playerInfluence != Vector3.zero ? ", the player's draft stirs the curtain" : ""));
        }
        foreach (RavenController raven in Object.FindObjectsOfType<RavenController>())
        {
            o.WriteLine("Raven: " + (raven.ravenAnimator.GetBool("inConservatory") ? "in the conservatory" : "at the fireplace"));
        }
        var effects = new List<string>();
        foreach (ChandelierController c in Object.FindObjectsOfType<ChandelierController>())
        {
            Vector3 tilt = c.transform.localEulerAngles;
            // Tilt is printed signed, so a 359.5° angle reads -0.5.
            effects.Add("chandelier tilt (" + Signed(tilt.x).ToString("0.0") + "°, " + Signed(tilt.z).ToString("0.0") + "°)");
        }
        foreach (DriftingUVs d in Object.FindObjectsOfType<DriftingUVs>())
        {
            // The offset comes from the material at the component's own materialIndex.
            Vector2 offset = d.GetComponent<Renderer>().materials[d.materialIndex].mainTextureOffset;
            effects.Add(d.name.ToLowerInvariant() + " drift (" + offset.x.ToString("0.00") + ", " + offset.y.ToString("0.00") + ")");
        }
        foreach (HeadTrack h in Object.FindObjectsOfType<HeadTrack>())
        {
            effects.Add(h.name.ToLowerInvariant() + " head at " + h.headAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime.ToString("0.00"));
        }
        foreach (BillboardFront b in Object.FindObjectsOfType<BillboardFront>())
        {
            effects.Add(b.name.ToLowerInvariant() + " faces " + b.transform.eulerAngles.y.ToString("0") + "°");
        }
        foreach (facingbillboard b in Object.FindObjectsOfType<facingbillboard>())
        {
            effects.Add(b.name.ToLowerInvariant() + " faces " + b.transform.eulerAngles.y.ToString("0") + "°");
        }
        foreach (TrackObject t in Object.FindObjectsOfType<TrackObject>())
        {
            effects.Add(t.name.ToLowerInvariant() + " at " + Place(t.transform.position));
        }
        GameObject poster = GameObject.Find("ControlsPoster");
        if (poster != null)
        {
            // The poster is found by name, and its shared material's texture name shows which of
            // the two textures is on.
            effects.Add("poster shows " + poster.GetComponent<Renderer>().sharedMaterial.mainTexture.name);
        }
        if (effects.Count > 0)
        {
            o.WriteLine("Effects: " + string.Join(", ", effects));
        }
    }

    static string Sound(AudioSource s)
    {
        // The clip name is added only when it differs from the source's object name, and the
        // volume only below 0.99; a source named Drapes at volume 0.3 playing a clip of the same
        // name prints "Drapes (volume 0.3)".
        string clip = s.clip.name != s.name ? s.clip.name : "";
        string volume = s.volume < 0.99f ? "volume " + s.volume.ToString("0.0") : "";
        string more = string.Join(", ", new[] { clip, volume }.Where(x => x != ""));
        return s.name + (more != "" ? " (" + more + ")" : "");
    }

    static float Signed(float degrees)
    {
        // Exactly 180 is kept and 181 becomes -179; values at or below 180, negatives included,
        // pass through unchanged.
        return degrees > 180 ? degrees - 360 : degrees;
    }

    static string Place(Vector3 p)
    {
        // Only x and z, to one decimal, so (0, 0, -3) prints as "(0.0, -3.0)".
        return "(" + p.x.ToString("0.0") + ", " + p.z.ToString("0.0") + ")";
    }
}
