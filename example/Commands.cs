// The typed commands of the start: aim the Daydream controller, press and hold its buttons and
// keys, wait, and show what the player sees.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public class Commands
{
    /// <summary>
    /// Maps the two controller button commands to the names UnityHost.SetButton receives;
    /// ButtonName consults it too, so "hold click" and "click" refer to the same button.
    /// </summary>
    static readonly Dictionary<string, string> buttons = new Dictionary<string, string>
    {
        { "click", "Gvr.Click" },
        { "app", "Gvr.App" },
    };

    readonly TextWriter output;

    public Commands(TextWriter output)
    {
        this.output = output;
    }

    public void Run(string line)
    {
        // Splits on spaces and drops empty entries, so "  aim   Piano " gives ["aim", "Piano"];
        // blank lines and lines whose first word starts with # do nothing.
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }
        // The argument text after the command word, rejoined with single spaces; aim, hold,
        // release, wait, controller and log read it.
        string rest = string.Join(" ", words.Skip(1));
        switch (words[0].ToLowerInvariant())
        {
            case "aim":
                Aim(rest);
                break;
            case "click":
            case "app":
                // Only "click" and "app" reach here, and both are keys of buttons, so this lookup
                // cannot miss.
                Press(buttons[words[0].ToLowerInvariant()]);
                break;
            case "key":
                KeyCode key;
                // Enum.TryParse also accepts numeric text such as "32", which maps to whatever
                // KeyCode has that value; requiring a leading letter limits input to key names
                // like "Space" or "A". Only the first argument is parsed, but the message quotes
                // all of rest.
                if (words.Length > 1 && Enum.TryParse(words[1], true, out key) && char.IsLetter(words[1][0]))
                {
                    Press("key:" + key);
                }
                else
                {
                    output.WriteLine("No such key: " + rest);
                }
                break;
            case "hold":
            case "release":
                string name = ButtonName(rest);
                if (name != null)
                {
                    // hold sets the button down and release sets it up, each followed by one frame
                    // so input is read with the new state; the state stays until the opposite
                    // command.
                    UnityHost.SetButton(name, words[0].ToLowerInvariant() == "hold");
                    UnityHost.Step();
                }
                break;
            case "wait":
                float seconds;
                // Invariant culture makes "2.5" parse the same under every system locale.
                if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                {
                    UnityHost.Wait(seconds);
                }
                else
                {
                    output.WriteLine("wait takes seconds, e.g. wait 2");
                }
                break;
            case "controller":
                // Any argument except exactly "off", including none, connects the controller.
                UnityHost.ControllerState = rest == "off" ? GvrConnectionState.Disconnected : GvrConnectionState.Connected;
                UnityHost.Step();
                break;
            case "log":
                // House.Show reads this flag to decide whether to print the ambient report; any
                // argument except "off" turns it on.
                UnityHost.LogMedia = rest != "off";
                break;
            case "show":
                View.Show(output);
                break;
            case "quit":
                Application.Quit();
                break;
            default:
                output.WriteLine("Unknown command: " + words[0]);
                break;
        }
    }

    string ButtonName(string what)
    {
        string b;
        if (buttons.TryGetValue(what.ToLowerInvariant(), out b))
        {
            return b;
        }
        KeyCode key;
        // The same leading-letter rule as the key command; an empty argument fails both lookups
        // and reaches the message.
        if (Enum.TryParse(what, true, out key) && char.IsLetter(what[0]))
        {
            return "key:" + key;
        }
        output.WriteLine("No such button or key: " + what);
        return null;
    }

    // Down for one frame, then up.
    static void Press(string name)
    {
        UnityHost.SetButton(name, true);
        UnityHost.Step();
        UnityHost.SetButton(name, false);
        UnityHost.Step();
    }

    // Turns the Daydream hand towards the named object and lets a frame pass so the laser finds it.
    void Aim(string path)
    {
        GameObject target = View.Find(path);
        if (target == null)
        {
            output.WriteLine("Nothing called " + path);
            return;
        }
        GameObject hand = InputHandler.Instance.daydreamHand;
        Collider collider = target.GetComponentInChildren<Collider>();
        // Aims at the centre of the first collider found under the target, or at the object's
        // origin when it has none.
        Vector3 point = collider != null ? View.Center(collider) : target.transform.position;
        hand.transform.rotation = Quaternion.LookRotation(point - hand.transform.position);
        UnityHost.Step();
        // Two frames pass after the hand turns and before the raycast checks what it points at.
        UnityHost.Step();
        RaycastHit hit;
        // Uses the book mask while a book is held and the normal mask otherwise, the two masks the
        // player controller holds.
        LayerMask mask = InputHandler.Instance.HasBook()
            ? InputHandler.Instance.playerController.bookRaycastLayerMask
            : InputHandler.Instance.playerController.raycastLayerMask;
        // A hit on the target itself or any of its children prints nothing, since IsChildOf is
        // true for the transform itself; only a miss or an object in front is reported.
        if (!Physics.Raycast(hand.transform.position, hand.transform.forward, out hit, Mathf.Infinity, mask))
        {
            output.WriteLine("The laser hits nothing");
        }
        else if (!hit.collider.transform.IsChildOf(target.transform))
        {
            output.WriteLine("The laser hits " + View.Describe(hit.collider.gameObject) + " in front of it");
        }
    }
}
