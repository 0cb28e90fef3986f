// The player as the Loading scene holds it: controller, camera rigs (Daydream active), the
// Daydream hand, input, HUD, the named card-table sounds, the journal and its pages, and the
// prefabs that the books and the HUD load or instantiate.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Assembles the player object with its rigs, hands, input, HUD and books, and registers the
/// prefabs that these parts load by name.
/// </summary>
public static class PlayerRig
{
    // Where the seated player's Daydream hand is, relative to the player's feet.
    public static readonly Vector3 HandPosition = new Vector3(0.15f, 1.1f, 0.2f);
    /// <summary>
    /// The rigs hang from a root one unit up, so children are placed at these positions minus
    /// Vector3.up. For example, the camera sits at local y 0.6, which is 1.6 above the feet.
    /// </summary>
    public static readonly Vector3 HeadPosition = new Vector3(0f, 1.6f, 0f);

    /// <summary>
    /// One clue sprite is made per name, in this order.
    /// </summary>
    public static readonly string[] ClueImages = { "Letter", "Locket", "Portrait", "MusicBox", "Diary" };

    public static void RegisterPrefabs()
    {
        UnityHost.RegisterPrefab("Prefabs/BookCamera", BookCameraPrefab);
        // "BookPage" is registered here, before Journal.RegisterPrefabs, because the books and the
        // journal's instructions page load it.
        UnityHost.RegisterPrefab("BookPage", PagePrefab);
        UnityHost.RegisterPrefab("Toaster", ToasterPrefab);
        UnityHost.RegisterPrefab("LaserEnd", () => Make.Obj("LaserEnd"));
        UnityHost.RegisterPrefab("Player", Build);
        Journal.RegisterPrefabs();
    }

    public static GameObject Build()
    {
        GameObject player = Make.Obj("Player");
        // The tag lets View find the player with FindGameObjectWithTag.
        player.tag = Tags.Player;
        player.layer = Make.PlayerLayer;
        player.AddComponent<MasterInputController>();
        var controller = player.AddComponent<PlayerController>();
        var books = player.AddComponent<PlayerBookController>();
        var modes = player.AddComponent<OculusModeController>();
        var body = player.AddComponent<CharacterController>();
        body.center = new Vector3(0, 1, 0);
        // The world ray tests only layer 0 (mask 1), and the book ray only layer 8 (mask 256),
        // where page meshes and entries sit.
        controller.raycastLayerMask = 1 << Make.WorldLayer;
        controller.bookRaycastLayerMask = 1 << Make.BookLayer;

        // Camera rigs: 0 Oculus, 1 single, 2 OpenVR, 3 Daydream.
        // The tracking root carries the height that the height options raise and lower.
        GameObject root = Make.Obj("ViveRoot", player.transform, Vector3.up);
        modes.viveRootObject = root;
        modes.oculusCameraRig = Make.Obj("OculusCameraRig", root.transform);
        modes.singleCameraRig = Make.Obj("SingleCameraRig", root.transform);
        modes.openVRCameraRig = Make.Obj("OpenVRCameraRig", root.transform);
        modes.daydreamCameraRig = Make.Obj("DaydreamCameraRig", root.transform);
        var cameras = new List<GameObject>();
        // Array order fixes the camera indices: 0 Oculus, 1 single, 2 OpenVR and 3 Daydream.
        foreach (GameObject rig in new[] { modes.oculusCameraRig, modes.singleCameraRig, modes.openVRCameraRig, modes.daydreamCameraRig })
        {
            // Each camera is named after its rig with "Rig" removed, so "DaydreamCameraRig" gives
            // "DaydreamCamera".
            cameras.Add(Make.Child<Camera>(rig.name.Replace("Rig", ""), rig.transform, HeadPosition - Vector3.up).gameObject);
        }
        modes.cameras = cameras.ToArray();
        // Index 3 is the Daydream camera, which becomes the main camera and the head used by
        // input, the stand warning and the house.
        GameObject head = modes.cameras[3];
        head.tag = "MainCamera";
        head.AddComponent<DeferredBookRenderer>();
        modes.daydreamCameraObject = head;
        modes.steamVR = Make.Obj("SteamVR", player.transform);
        modes.openVRHands = Make.Obj("OpenVRHands", player.transform);
        modes.openVRHands.AddComponent<SteamVR_ControllerManager>();
        modes.fakeHands = Make.Obj("FakeHands", player.transform);
        // View prints the stand warning by finding "StandWarningText" by name.
        var standWarning = Make.Obj("StandWarning", head.transform).AddComponent<StandWarning>();
        standWarning.head = head.transform;
        standWarning.warning = Make.Label("StandWarningText", standWarning.transform, "Please return to your seat").gameObject;
        modes.standWarnings = new[] { standWarning };

        // The Daydream controller: the laser comes from here.
        GameObject hand = Make.Obj("DaydreamHand", modes.daydreamCameraRig.transform, HandPosition - Vector3.up);
        // The laser drawn from the hand uses this LineRenderer.
        hand.AddComponent<LineRenderer>();

        controller.handController = Hand("Hand", player.transform);
        controller.gestureHandController = Hand("GestureHand", player.transform);
        controller.viveHandController = Hand("ControllerModel", player.transform);
        controller.xBoxController = Make.Obj("XboxControllerDiagram", player.transform);
        // The Xbox controller diagram starts hidden.
        controller.xBoxController.SetActive(false);

        GameObject cursor = Make.Obj("Cursor", player.transform);
        var input = player.AddComponent<InputHandler>();
        player.AddComponent<XboxContManager>();
        input.playerController = controller;
        input.viewpoint = head;
        input.cursor = cursor;
        input.traceCamera = head.GetComponent<Camera>();
        input.daydreamHand = hand;
        // "LaserEnd" is registered in RegisterPrefabs as an empty object.
        input.laserEndPointEffectPrefab = UnityHost.LoadPrefab("LaserEnd");
        input.daydreamHandAnimator = new RuntimeAnimatorController();
        input.cursorTextures = new List<Texture>();

        BuildHud(player.transform);

        // The card tables find these by name.
        GameObject sounds = Make.Obj("CardSounds", player.transform);
        foreach (string name in new[] { "HighlightSound", "MoveSound", "SelectSound", "GreenHighlightSound", "StartCardGame", "EndCardGame" })
        {
            // Each sound object gets a 0.5-second clip with the same name as the object.
            Make.Sound(name, sounds.transform, 0.5f);
        }

        books.menuLight = Make.Child<Light>("MenuLight", player.transform).gameObject;
        books.clueLight = Make.Child<Light>("ClueLight", player.transform).gameObject;
        // The menu book and the journal are built under the player, so they travel with it.
        books.menuBook = Journal.MenuBook(player.transform);
        books.journalBook = Journal.BuildJournal(player.transform);

        // House receives the head transform, meaning the Daydream camera.
        House.AddToPlayer(player, head.transform);
        return player;
    }

    static HandController Hand(string name, Transform parent)
    {
        GameObject g = Make.Obj(name, parent);
        var hand = g.AddComponent<HandController>();
        // Every hand gets an Animator and an empty model child.
        hand.handAnimator = g.AddComponent<Animator>();
        Make.Mesh(Make.Obj("Model", g.transform));
        return hand;
    }

    static void BuildHud(Transform parent)
    {
        // The HUD floats half a unit in front of head height, at (0, 1.6, 0.5) relative to the
        // player.
        GameObject g = Make.Obj("HUD", parent, HeadPosition + new Vector3(0, 0, 0.5f));
        var hud = g.AddComponent<HUD>();
        hud.toasterBacker = Fading("ToasterBacker", g.transform);
        // Each text sits under its backer, and View prints a HUD text only while that backer is
        // active in the hierarchy.
        hud.toasterText = Make.Label("ToasterText", hud.toasterBacker.transform);
        hud.messageBacker = Fading("MessageBacker", g.transform);
        hud.messageText = Make.Label("MessageText", hud.messageBacker.transform);
        hud.cardCountText = Make.Label("CardCount", g.transform);
        hud.toasterPrefab = UnityHost.LoadPrefab("Toaster");
    }

    // A UI element that UIAlphaTween fades in and out.
    public static GameObject Fading(string name, Transform parent)
    {
        GameObject g = Make.Obj(name, parent);
        g.AddComponent<RectTransform>();
        Image image = g.AddComponent<Image>();
        // The tween is given the Image to fade.
        g.AddComponent<UIAlphaTween>().element = image;
        return g;
    }

    static GameObject ToasterPrefab()
    {
        GameObject g = Make.Obj("Toaster");
        // A toaster mirrors the HUD's backer-and-text pair, so View can print it the same way.
        var toaster = g.AddComponent<ToasterObject>();
        toaster.toasterBacker = Fading("Backer", g.transform);
        toaster.toasterText = Make.Label("Text", toaster.toasterBacker.transform);
        return g;
    }

    static GameObject BookCameraPrefab()
    {
        GameObject g = Make.Obj("BookCamera");
        g.tag = Tags.BookCamera;
        g.AddComponent<Camera>();
        var cam = g.AddComponent<BookCamera>();
        cam.blankPage = Make.Obj("BlankPage", g.transform);
        cam.leftBlankPage = Make.Obj("LeftBlankPage", g.transform);
        cam.leftIllustration = Make.Picture("LeftIllustration", g.transform);
        cam.rightIllustration = Make.Picture("RightIllustration", g.transform);
        cam.illustrationSprites = new List<Sprite>();
        // The camera gets nine plain illustration sprites named "Illustration0" to
        // "Illustration8".
        for (int i = 0; i < 9; i++)
        {
            cam.illustrationSprites.Add(new Sprite { name = "Illustration" + i });
        }
        cam.clueIllustrationSprites = new List<Sprite>();
        foreach (string image in ClueImages)
        {
            cam.clueIllustrationSprites.Add(new Sprite { name = image });
        }
        return g;
    }

    // A text page: its Text sits four levels under the page's first child, as the books read it.
    static GameObject PagePrefab()
    {
        GameObject g = Make.Obj("Page");
        var input = g.AddComponent<PageInput>();
        Transform t = g.transform;
        // This builds the chain Page/c0/c0/c0/c0, and only the last object gets the Text.
        for (int i = 0; i < 4; i++)
        {
            t = Make.Obj("c0", t).transform;
        }
        t.gameObject.AddComponent<Text>();
        input.colliderObject = Make.Obj("Colliders", g.transform);
        // Both collider lists start empty, so a text page has nothing for the laser to point at.
        input.frontColliders = new Collider[0];
        input.backColliders = new Collider[0];
        return g;
    }
}
