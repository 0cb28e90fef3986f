// The books: the player's journal (contents, clue pages, clue index, options and height pages),
// the intro book of the Loading scene, and the clues and unlock cards in the house.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Builds the journal's pages, the books and the house's clues and unlock cards in code.
/// BuildJournal loads, by name, the page prefabs that RegisterPrefabs registers, so the names used
/// in both places must match.
/// </summary>
public static class Journal
{
    /// <summary>
    /// Entry hands this mixer to the Music, Sound and SFX entries. It is assigned at the top of
    /// RegisterPrefabs, before any page factory that reads it is registered.
    /// </summary>
    public static AudioMixer Mixer;

    /// <summary>
    /// The table of contents lists these categories in this order, one line each, from the top
    /// down. Each line's text key is "TOC_" plus Key of the name, so ClueTOC gives "TOC_CLUE_TOC".
    /// </summary>
    static readonly JournalBook.PageCategory[] contents =
    {
        JournalBook.PageCategory.Intro, JournalBook.PageCategory.Journal, JournalBook.PageCategory.ClueTOC,
        JournalBook.PageCategory.Options, JournalBook.PageCategory.Height, JournalBook.PageCategory.Instructions
    };

    /// <summary>
    /// Each inner array becomes its own page, registered as "Journal/Options0" and
    /// "Journal/Options1". BuildJournal adds them to optionsPrefabs in the same index order, and
    /// each page's entries stack downward in array order.
    /// </summary>
    static readonly PageOptionToggle.Option[][] optionPages =
    {
        new[] { PageOptionToggle.Option.Music, PageOptionToggle.Option.Sound, PageOptionToggle.Option.SFX,
            PageOptionToggle.Option.Winnable, PageOptionToggle.Option.WinnableFreeCell, PageOptionToggle.Option.DrawSize },
        new[] { PageOptionToggle.Option.RestartGame, PageOptionToggle.Option.ResetData, PageOptionToggle.Option.Recalibrate,
            PageOptionToggle.Option.Quit, PageOptionToggle.Option.QuitBook },
    };

    /// <summary>
    /// These entries make up the single "Journal/Height" page.
    /// </summary>
    static readonly PageOptionToggle.Option[] heightPage =
    {
        PageOptionToggle.Option.AdjustHeight, PageOptionToggle.Option.AdjustUp, PageOptionToggle.Option.AdjustDown,
        PageOptionToggle.Option.ResetHeight
    };

    /// <summary>
    /// Registers every journal page under a name. Most factories here are lambdas that run later,
    /// when the prefab is loaded, not during this call.
    /// </summary>
    public static void RegisterPrefabs()
    {
        // The mixer is an asset: the one mixer the option entries turn up and down.
        Mixer = new AudioMixer { name = "MainMixer" };
        // These channel names must equal option + "Volume" as Entry builds it (Music gives
        // "MusicVolume"), or the toggles would drive a channel that was never set.
        foreach (string channel in new[] { "MusicVolume", "SoundVolume", "SFXVolume" })
        {
            Mixer.SetFloat(channel, 0f);
        }
        UnityHost.RegisterPrefab("Journal/Contents", () =>
        {
            // The contents page starts as an options page with no entries, then gets one
            // TableOfContents entry per category.
            GameObject page = Options("Contents", new PageOptionToggle.Option[0]);
            foreach (JournalBook.PageCategory c in contents)
            {
                PageOptionToggle entry = Entry(page, PageOptionToggle.Option.TableOfContents, "TOC_" + Key(c.ToString()));
                // Entry has no category parameter, so the category is set afterward on the
                // returned toggle.
                entry.category = c;
            }
            return page;
        });
        for (int i = 0; i < optionPages.Length; i++)
        {
            // Copied into a local inside the loop so that each lambda captures its own array.
            // Capturing i instead would read optionPages.Length when the factory runs, because a
            // for loop shares one variable across all iterations.
            PageOptionToggle.Option[] options = optionPages[i];
            UnityHost.RegisterPrefab("Journal/Options" + i, () => Options("Options", options));
        }
        UnityHost.RegisterPrefab("Journal/Height", () => Options("Height", heightPage));
        // This is a method group rather than a lambda; the page is still built only when it is
        // loaded.
        UnityHost.RegisterPrefab("Journal/ClueIndex", ClueIndexPage);
        // The visible line of a clue index entry: a label and a mark sprite, with no collider. Its
        // laser target is the separate collider prefab registered below.
        UnityHost.RegisterPrefab("Journal/ClueIndexEntry", () =>
        {
            GameObject g = Make.Obj("ClueEntry");
            g.AddComponent<RectTransform>();
            var toggle = g.AddComponent<PageOptionToggle>();
            toggle.option = PageOptionToggle.Option.ClueTOC;
            toggle.label = g.AddComponent<Text>();
            toggle.toggleSprite = Make.Picture("Mark", g.transform);
            g.AddComponent<DPADTarget>();
            return g;
        });
        UnityHost.RegisterPrefab("Journal/ClueIndexCollider", () =>
        {
            GameObject g = Make.Obj("ClueEntryCollider");
            // The book layer puts this object under the player's book raycast mask (1 <<
            // BookLayer).
            g.layer = Make.BookLayer;
            // The box has the same size as an options entry, so index lines and option lines take
            // up the same space.
            Make.Box(g, new Vector3(0.25f, 0.03f, 0.01f));
            var toggle = g.AddComponent<PageOptionToggle>();
            toggle.highlightColor = Color.yellow;
            toggle.option = PageOptionToggle.Option.ClueTOC;
            // ClueTOC hands it its label, then enables it.
            toggle.enabled = false;
            return g;
        });
    }

    static string Key(string name)
    {
        // Inserts "_" wherever a lowercase letter is followed by an uppercase one, then uppercases
        // the result. For example, "WinnableFreeCell" becomes "WINNABLE_FREE_CELL", and "SFX" has
        // no such boundary and stays "SFX".
        return System.Text.RegularExpressions.Regex.Replace(name, "(?<=[a-z])(?=[A-Z])", "_").ToUpperInvariant();
    }

    /// <summary>
    /// Builds a page with a PageInput and a "Colliders" child, then one entry per option keyed
    /// "OPTION_" plus Key, so DrawSize gives "OPTION_DRAW_SIZE". With an empty array the page has
    /// no entries and no starting highlight.
    /// </summary>
    static GameObject Options(string name, PageOptionToggle.Option[] options)
    {
        GameObject page = Make.Obj(name);
        var input = page.AddComponent<PageInput>();
        input.colliderObject = Make.Obj("Colliders", page.transform);
        foreach (PageOptionToggle.Option o in options)
        {
            Entry(page, o, "OPTION_" + Key(o.ToString()));
        }
        return page;
    }

    // One line on a page that the laser can point at.
    static PageOptionToggle Entry(GameObject page, PageOptionToggle.Option option, string textKey)
    {
        // This requires the page to already have a PageInput whose colliderObject is set, as
        // Options and ClueIndexPage arrange. Without it, the next line dereferences null.
        PageInput input = page.GetComponent<PageInput>();
        Transform colliders = input.colliderObject.transform;
        // colliders.childCount is read before the new child exists, so the nth entry (counting
        // from 0) sits at y = 0.12 - 0.045n. The first sits at 0.12, the second at 0.075, and the
        // sixth at -0.105.
        GameObject g = Make.Obj(textKey, colliders, new Vector3(0, 0.12f - 0.045f * colliders.childCount, 0));
        g.layer = Make.BookLayer;
        // Each box is 0.03 tall against a 0.045 step, which leaves 0.015 between neighbouring
        // entries.
        Make.Box(g, new Vector3(0.25f, 0.03f, 0.01f));
        var toggle = g.AddComponent<PageOptionToggle>();
        toggle.highlightColor = Color.yellow;
        toggle.option = option;
        toggle.textKey = textKey;
        toggle.pageInput = input;
        toggle.label = g.AddComponent<Text>();
        // The label is filled from the text key now, and the key is also kept on the toggle.
        toggle.label.text = Localization.Get(textKey);
        toggle.checkmark = Make.Picture("Checkmark", g.transform);
        // Only the three volume options get the mixer. Their channel is the option name plus
        // "Volume" (Sound gives "SoundVolume"), and offValue is -80.
        if (option == PageOptionToggle.Option.Music || option == PageOptionToggle.Option.Sound || option == PageOptionToggle.Option.SFX)
        {
            toggle.mainMixer = Mixer;
            toggle.channel = option + "Volume";
            toggle.offValue = -80f;
        }
        // Entries are added top to bottom, so the topmost line becomes the page's starting
        // highlight.
        if (input.startingHighlight == null)
        {
            input.startingHighlight = g;
        }
        return toggle;
    }

    static GameObject ClueIndexPage()
    {
        GameObject page = Make.Obj("ClueIndex");
        var input = page.AddComponent<PageInput>();
        input.colliderObject = Make.Obj("Colliders", page.transform);
        // The index starts at y 0.12 and steps by -0.045, the same layout Entry uses, so index
        // lines line up with the option lines.
        GameObject start = Make.Obj("Start", Make.Obj("Entries", page.transform).transform, new Vector3(0, 0.12f, 0));
        var index = page.AddComponent<ClueTOC>();
        index.startPos = start.AddComponent<RectTransform>();
        index.spacing = -0.045f;
        index.colliderParent = input.colliderObject.transform;
        index.colliderX = 0f;
        index.colliderZ = 0f;
        // Both names are registered after "Journal/ClueIndex", so this page is meant to be loaded
        // only after RegisterPrefabs has returned.
        index.clueIndexPrefab = UnityHost.LoadPrefab("Journal/ClueIndexEntry");
        index.clueIndexColliderPrefab = UnityHost.LoadPrefab("Journal/ClueIndexCollider");
        return page;
    }

    // The parts every book has: the animated model with the turning leaf, the two page meshes
    // the laser turns, particles, sounds and the page template.
    static T Book<T>(string name, Transform parent) where T : Book
    {
        // The book is placed 1.2 up and 0.6 forward of its parent.
        GameObject g = Make.Obj(name, parent, new Vector3(0, 1.2f, 0.6f));
        Make.Box(g, new Vector3(0.5f, 0.05f, 0.35f));
        var book = g.AddComponent<T>();
        GameObject model = Make.Obj("Model", g.transform);
        Make.Mesh(model, Make.Mat("BookCover", "_Color"));
        book.bookAnimator = model.AddComponent<Animator>();
        // Both turn clips call OnPageFlip halfway through, so a page flip happens mid-turn
        // whichever way the leaf moves.
        UnityHost.AddAnimationEvent(book.bookAnimator, "turnForward", 0.5f, "OnPageFlip");
        UnityHost.AddAnimationEvent(book.bookAnimator, "turnBackward", 0.5f, "OnPageFlip");
        var leaf = model.AddComponent<CenterPageInstance>();
        leaf.pageMesh = Make.Mesh(Make.Obj("Leaf", model.transform));
        leaf.backPageMesh = Make.Mesh(Make.Obj("LeafBack", model.transform));
        // The order left page, leaf, right page matters: View reads index 0 as the left page and
        // index 2 as the right.
        book.pageInstances = new[] { PageMesh("LeftPage", g.transform, false), leaf, PageMesh("RightPage", g.transform, true) };
        book.ps = Make.Child<ParticleSystem>("Dust", g.transform);
        book.endPs = Make.Child<ParticleSystem>("EndDust", g.transform);
        book.UIRoot = Make.Obj("UIRoot", g.transform).transform;
        // "BookPage" is registered by PlayerRig.RegisterPrefabs before it calls
        // Journal.RegisterPrefabs.
        book.page = UnityHost.LoadPrefab("BookPage").transform;
        // These are empty arrays, not nulls, so code that loops over them finds nothing instead of
        // failing.
        book.pagePrefabs = new GameObject[0];
        book.vivePageSwaps = new VivePageSwap[0];
        book.bookSound = g.AddComponent<AudioSource>();
        book.bookSound.playOnAwake = false;
        book.turnPageSounds = new[] { Make.Clip("PageTurn", 0.5f) };
        book.animSpeed = 4f;
        book.playerOffset = new Vector3(0, -0.9f, 0.45f);
        book.interactDist = 2f;
        book.MoveToPlayer = true;
        return book;
    }

    static PageInstance PageMesh(string name, Transform book, bool front)
    {
        // The front (right) page sits at x +0.12 and the back (left) page at -0.12. Their
        // 0.22-wide boxes, centred 0.24 apart, leave a 0.02 gap at the spine.
        GameObject g = Make.Obj(name, book, new Vector3(front ? 0.12f : -0.12f, 0, 0));
        g.layer = Make.BookLayer;
        Make.Box(g, new Vector3(0.22f, 0.3f, 0.002f));
        var page = g.AddComponent<PageInstance>();
        page.pageMesh = Make.Mesh(g);
        page.isFront = front;
        return page;
    }

    public static Book IntroBook(Transform parent)
    {
        var book = Book<Book>("IntroBook", parent);
        book.ID = "LOAD";
        // The intro book carries the ID "LOAD" and is not filled in on start.
        book.PopulateOnStart = false;
        return book;
    }

    public static Book MenuBook(Transform parent)
    {
        // The menu book is a bare Book with no model or pages. Its object is inactive, so Unity
        // does not run its Awake or Start until the object is activated.
        GameObject g = Make.Obj("MenuBook", parent);
        g.SetActive(false);
        return g.AddComponent<Book>();
    }

    public static JournalBook BuildJournal(Transform parent)
    {
        var journal = Book<JournalBook>("Journal", parent);
        // PlayerBook marks this book as the player's own journal.
        journal.PlayerBook = true;
        journal.tocPrefab = UnityHost.LoadPrefab("Journal/Contents");
        journal.introPrefabs = new List<GameObject>();
        journal.optionsPrefabs = new List<GameObject>();
        for (int i = 0; i < optionPages.Length; i++)
        {
            // Loaded in index order, so optionsPrefabs[i] is the page built from optionPages[i].
            journal.optionsPrefabs.Add(UnityHost.LoadPrefab("Journal/Options" + i));
        }
        // The two controls sections get empty lists, so they have no pages.
        journal.controls1Prefabs = new List<GameObject>();
        journal.controls2Prefabs = new List<GameObject>();
        // How to Play: its art is a blank page.
        journal.instructionsPrefabs = new List<GameObject> { UnityHost.LoadPrefab("BookPage") };
        journal.heightAdjustPrefabs = new List<GameObject> { UnityHost.LoadPrefab("Journal/Height") };
        journal.clueTOCPrefabs = new List<GameObject> { UnityHost.LoadPrefab("Journal/ClueIndex") };
        return journal;
    }

    // The clue to find in the house (won games give the others), and an unlock card for each table.
    public static void BuildWorld()
    {
        GameObject world = Make.Obj("Clues");
        // All clues share this one mixer, which holds their normal and quiet music snapshots.
        var mixer = new AudioMixer { name = "ClueMixer" };
        string[] ids = { "Letter" };
        for (int i = 0; i < ids.Length; i++)
        {
            // Clue i sits at x = -3 + 1.5i, so "Letter" (i = 0) is at (-3, 1.2, 3).
            GameObject g = Make.Obj(ids[i], world.transform, new Vector3(-3f + 1.5f * i, 1.2f, 3f));
            Make.Box(g, new Vector3(0.3f, 0.3f, 0.3f));
            Make.Mesh(g, Make.Mat(ids[i], "_RimColor"));
            var clue = g.AddComponent<Clue>();
            clue.ID = ids[i];
            clue.clueChildren = new List<ClueChild>();
            // Each clue's sound clip is named after its ID, for example "LetterSound", and lasts 3
            // seconds.
            clue.audioSource = Make.Sound(g, ids[i] + "Sound", 3f);
            clue.musicNormal = LoadingScene.Snapshot(mixer, "MusicNormal");
            clue.musicQuiet = LoadingScene.Snapshot(mixer, "MusicQuiet");
        }
        GameObject cards = Make.Obj("UnlockCards");
        // This makes 4 tables × 3 cards = 12 cards. For example, "UnlockCard21" (table 2, card 1)
        // sits at x = -4 + 5 = 1 and z = -4 + 0.5 = -3.5.
        for (int table = 0; table < 4; table++)
        {
            for (int card = 0; card < 3; card++)
            {
                GameObject g = Make.Obj("UnlockCard" + table + card, cards.transform, new Vector3(-4f + 2.5f * table, 1f, -4f + 0.5f * card));
                Make.Box(g, new Vector3(0.1f, 0.15f, 0.01f));
                Make.Mesh(g, Make.Mat("UnlockCard", "_RimColor"));
                var unlock = g.AddComponent<UnlockCard>();
                // GameID is the table index (0 to 3) and CardID is the card index (0 to 2).
                unlock.GameID = table;
                unlock.CardID = card;
            }
        }
    }
}
