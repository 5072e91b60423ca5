// Stand-in for iTween: only what the project's scripts call. ValueTo adds a hidden iTween component to the
// target that eases a float from "from" to "to" over "time" seconds on the frame loop, sends "onupdate"
// with each value and "oncomplete" at the end (by name, as SendMessage), then removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeOutSine }

    float from, to, time, elapsed;
    string onUpdate, onComplete;
    GameObject onUpdateTarget, onCompleteTarget;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        var tween = target.AddComponent<iTween>();
        tween.from = Convert.ToSingle(args["from"]);
        tween.to = Convert.ToSingle(args["to"]);
        tween.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.onUpdate = args["onupdate"] as string;
        tween.onComplete = args["oncomplete"] as string;
        tween.onUpdateTarget = args["onupdatetarget"] as GameObject ?? target;
        tween.onCompleteTarget = args["oncompletetarget"] as GameObject ?? target;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = time > 0 ? Mathf.Clamp01(elapsed / time) : 1f;
        float value = from + (to - from) * Mathf.Sin(t * Mathf.PI / 2f);
        if (onUpdate != null && onUpdateTarget != null) onUpdateTarget.SendMessage(onUpdate, value, SendMessageOptions.DontRequireReceiver);
        if (t < 1f) return;
        Destroy(this);
        if (onComplete != null && onCompleteTarget != null) onCompleteTarget.SendMessage(onComplete, null, SendMessageOptions.DontRequireReceiver);
    }
}
