// What the player would see, read from the game's own objects: the player's place, the screen
// fade, the loading screen, any open book's pages, the HUD, then the tables and the house.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Writes a text account of the scene, and also finds objects by name or by label text.
/// </summary>
public static class View
{
    public static void Show(TextWriter o)
    {
        // Alpha at or above 0.99 reads "black", at or below 0.01 reads "clear", and anything else
        // prints with two decimals, so 0.5 gives "fading (0.50)".
        o.WriteLine("Screen: " + (ScreenFade.alpha >= 0.99f ? "black" : ScreenFade.alpha <= 0.01f ? "clear" : "fading (" + ScreenFade.alpha.ToString("0.00") + ")"));
        GameObject playerObject = GameObject.FindGameObjectWithTag(Tags.Player);
        // This check skips objects that carry the player tag but no PlayerController.
        if (playerObject != null && playerObject.GetComponent<PlayerController>() != null)
        {
            PlayerController player = playerObject.GetComponent<PlayerController>();
            // Eye height is measured against the player's feet. With the rig as PlayerRig builds
            // it, this is 1 for the root plus 0.6 for the camera, so 1.60 until the height is
            // adjusted.
            float eyes = OculusModeController.activeCamera.transform.position.y - player.transform.position.y;
            o.WriteLine("Player: " + Place(player) + ", eyes at " + eyes.ToString("0.00") + (player.isAdjustingHeight ? ", adjusting height" : "")
                + (OculusModeController.IsDaydreamActive() ? ", Daydream rig" : ""));
        }
        if (GameObject.Find("StandWarningText") != null)
        {
            o.WriteLine("Stand warning: " + GameObject.Find("StandWarningText").GetComponent<Text>().text);
        }
        GameObject logo = GameObject.Find("PublisherLogo");
        if (logo != null)
        {
            o.WriteLine("Publisher logo shown");
        }
        foreach (LoadingText loading in Object.FindObjectsOfType<LoadingText>())
        {
            o.WriteLine("Loading text: " + loading.GetComponent<Text>().text);
        }
        // Every Book is passed along, and ShowBook skips those that are closed.
        foreach (Book book in Object.FindObjectsOfType<Book>())
        {
            ShowBook(o, book);
        }
        HUD hud = HUD.GetInstance();
        if (hud != null)
        {
            ShowText(o, "HUD message", hud.messageText, hud.messageBacker);
            ShowText(o, "HUD toaster", hud.toasterText, hud.toasterBacker);
            foreach (ToasterObject toaster in Object.FindObjectsOfType<ToasterObject>())
            {
                ShowText(o, "Toaster", toaster.toasterText, toaster.toasterBacker);
            }
        }
        foreach (Clue clue in Object.FindObjectsOfType<Clue>())
        {
            Material glow = clue.GetComponent<Renderer>().material;
            // The glow check requires the "_RimColor" property to exist and to be non-black.
            if (glow.HasProperty("_RimColor") && glow.GetColor("_RimColor") != Color.black)
            {
                o.WriteLine("Clue " + clue.ID + " glows");
            }
        }
        // The count covers unlock cards still in the scene, out of the 12 that BuildWorld places.
        o.WriteLine("Unlock cards left: " + Object.FindObjectsOfType<UnlockCard>().Length);
        Tables.Show(o);
        House.Show(o);
    }

    static string Place(PlayerController player)
    {
        // The checks run in order: standing, then sitting down, then sitting, and "standing up"
        // when none of them hold.
        string phase = player.IsStanding() ? "standing" : player.IsSittingDown() ? "sitting down" : player.IsSitting() ? "sitting" : "standing up";
        Seat seat = player.GetCurrentSeat();
        if (seat != null)
        {
            return phase + " at " + Describe(seat.gameObject);
        }
        // Picks the teleport area whose destination, or its own position when there is none, is
        // nearest on the ground plane, ignoring height.
        TeleportArea near = TeleportArea.Teleports.Where(a => a != null)
            .OrderBy(a => Vector3.Distance(Flat((a.teleportDest ?? a.transform).position), Flat(player.transform.position)))
            .FirstOrDefault();
        // The area is named only when its destination is within 0.5 of the player, horizontally.
        return phase + (near != null && Vector3.Distance(Flat(near.teleportDest.position), Flat(player.transform.position)) < 0.5f ? " at " + Describe(near.gameObject) : "");
    }

    static Vector3 Flat(Vector3 v)
    {
        return new Vector3(v.x, 0, v.z);
    }

    static void ShowText(TextWriter o, string what, Text text, GameObject backer)
    {
        // Text is printed only when the text and its backer exist, the backer is active in the
        // hierarchy, and the text is not empty.
        if (text != null && backer != null && backer.activeInHierarchy && !string.IsNullOrEmpty(text.text))
        {
            o.WriteLine(what + ": " + text.text);
        }
    }

    static void ShowBook(TextWriter o, Book book)
    {
        if (!book.isOpen)
        {
            return;
        }
        o.WriteLine("Book " + book.name + (book.IsOpening ? " (opening)" : book.IsClosing ? " (closing)" : "") + (book.IsLastPage() ? ", last page" : ""));
        // Indices 0 and 2 are the left and right pages in Journal.Book's order, and the turning
        // leaf at index 1 is skipped.
        ShowPage(o, "left", book.pageInstances[0].GetPage());
        ShowPage(o, "right", book.pageInstances[2].GetPage());
    }

    static void ShowPage(TextWriter o, string side, PageInput page)
    {
        if (page == null)
        {
            return;
        }
        // On option pages the "Colliders" object is a child of the page, so its labels are found
        // twice. Distinct keeps one copy, empty texts are dropped, and newlines become spaces.
        var lines = page.GetComponentsInChildren<Text>().Concat(page.colliderObject.GetComponentsInChildren<Text>()).Distinct()
            .Where(t => !string.IsNullOrEmpty(t.text))
            .Select(t => t.text.Replace("\n", " ") + State(t.GetComponent<PageOptionToggle>()));
        // Lines print as, for example, "  left: A | B".
        o.WriteLine("  " + side + ": " + string.Join(" | ", lines));
    }

    // A clue index entry that is still locked, and the tick of an option that has one.
    static string State(PageOptionToggle entry)
    {
        // A line with no toggle gets no state.
        if (entry == null)
        {
            return "";
        }
        if (entry.option == PageOptionToggle.Option.ClueTOC)
        {
            // Clue index lines show " (locked)" until their clue is unlocked.
            return PlayerData.IsClueUnlocked(entry.clueID) ? "" : " (locked)";
        }
        // A tick box is shown for options up to Sound in the enum's order, plus the three game
        // options. Its mark reads " [x]" while the checkmark object is active.
        bool ticked = entry.option <= PageOptionToggle.Option.Sound || entry.option == PageOptionToggle.Option.Winnable
            || entry.option == PageOptionToggle.Option.WinnableFreeCell || entry.option == PageOptionToggle.Option.DrawSize;
        return ticked ? (entry.checkmark.gameObject.activeSelf ? " [x]" : " [ ]") : "";
    }

    public static string Describe(GameObject g)
    {
        Transform parent = g.transform.parent;
        // For example, an entry under "Colliders" describes as "Colliders/OPTION_MUSIC".
        return parent != null ? parent.name + "/" + g.name : g.name;
    }

    // An object by name, or by a path "A/B" where B is anywhere under A.
    public static GameObject Find(string path)
    {
        GameObject found = null;
        // The first part is searched across every loaded Transform, and each later part only under
        // the previous match.
        foreach (string part in path.Split('/'))
        {
            var candidates = found == null
                ? Object.FindObjectsOfType<Transform>()
                : found.GetComponentsInChildren<Transform>();
            // Name matches rank ahead of label-only matches (0 before 2), and among equals those
            // with a collider come first. OrderBy keeps scene order for remaining ties.
            Transform match = candidates.Where(t => t.gameObject != found && Named(t, part))
                .OrderBy(t => Labelled(t, part) ? 2 : 0).ThenBy(t => t.GetComponent<Collider>() != null ? 0 : 1)
                .FirstOrDefault();
            if (match == null)
            {
                // Any part that matches nothing makes the whole path return null.
                return null;
            }
            found = match.gameObject;
        }
        return found;
    }

    // By the object's name (a copy's "(Clone)" left off) or the text of its label.
    static bool Named(Transform t, string name)
    {
        // The comparison ignores case, so "letter(Clone)" matches "Letter".
        return string.Equals(t.name.Replace("(Clone)", ""), name, System.StringComparison.OrdinalIgnoreCase) || Labelled(t, name);
    }

    static bool Labelled(Transform t, string name)
    {
        Text label = t.GetComponent<Text>();
        // Objects with no Text of their own, such as the clue index colliders, are matched by
        // their toggle's label instead.
        if (label == null && t.GetComponent<PageOptionToggle>() != null)
        {
            label = t.GetComponent<PageOptionToggle>().label;
        }
        return label != null && string.Equals(label.text, name, System.StringComparison.OrdinalIgnoreCase);
    }

    public static Vector3 Center(Collider c)
    {
        var box = c as BoxCollider;
        // A box's centre is converted to world space, and any other collider gives its object's
        // position.
        return box != null ? box.transform.TransformPoint(box.center) : c.transform.position;
    }
}
