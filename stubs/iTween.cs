// Stand-in for the iTween tweening library: ValueTo tweens a float over frames, sending its
// onupdate message each frame and its oncomplete message at the end; Stop ends a target's tweens.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    float from, to, time, elapsed;
    GameObject updateTarget, completeTarget;
    string onUpdate, onComplete;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween.from = System.Convert.ToSingle(args["from"]);
        tween.to = System.Convert.ToSingle(args["to"]);
        tween.time = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1;
        tween.updateTarget = args["onupdatetarget"] as GameObject ?? target;
        tween.completeTarget = args["oncompletetarget"] as GameObject ?? target;
        tween.onUpdate = args["onupdate"] as string;
        tween.onComplete = args["oncomplete"] as string;
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.enabled = false;
            Destroy(tween);
        }
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        // Progress is always linear here, and keys such as easetype and delay are ignored, unlike
        // iTween, whose default ease is easeOutExpo.
        float t = time <= 0 ? 1 : Mathf.Clamp01(elapsed / time);
        if (onUpdate != null && updateTarget != null)
        {
            updateTarget.SendMessage(onUpdate, Mathf.Lerp(from, to, t), SendMessageOptions.DontRequireReceiver);
        }
        if (t >= 1)
        {
            enabled = false;
            Destroy(this);
            if (onComplete != null && completeTarget != null)
            {
                completeTarget.SendMessage(onComplete, null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
