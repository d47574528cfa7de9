/*
 * Small working replacement for the iTween animation plug-in, written from the game's calls only.
 * Each call adds an iTween component to its target that animates with Time.deltaTime and removes
 * itself when done, then sends its onComplete message, if any.
 */
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public string kind;
    public Vector3 from;
    public Vector3 to;
    public Quaternion fromRotation;
    public float time;
    public float elapsed;
    public string onComplete;
    public GameObject onCompleteTarget;
    public object onCompleteParams;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        PunchScale(target, Hash("amount", amount, "time", time));
    }

    /// <summary>Shakes the scale about its start value by up to the amount, then settles back on it.</summary>
    public static void PunchScale(GameObject target, Hashtable args)
    {
        iTween tween = Add(target, "punchScale", target.transform.localScale, (Vector3)args["amount"], System.Convert.ToSingle(args["time"]));
        tween.onComplete = args["onComplete"] as string;
        tween.onCompleteTarget = args["onCompleteTarget"] as GameObject ?? target;
        tween.onCompleteParams = args["onCompleteParams"];
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        Add(target, "moveTo", target.transform.position, position, time);
    }

    public static void RotateTo(GameObject target, Vector3 eulerAngles, float time)
    {
        Add(target, "rotateTo", Vector3.zero, eulerAngles, time);
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.enabled = false;
            Destroy(tween);
        }
    }

    static iTween Add(GameObject target, string kind, Vector3 from, Vector3 to, float time)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.from = from;
        tween.to = to;
        tween.fromRotation = target.transform.rotation;
        tween.time = time;
        return tween;
    }

    /// <summary>
    /// Moves and turns here are linear, whereas iTween's default ease type is easeOutExpo. From a
    /// hash, only the amount, time and onComplete keys are read.
    /// </summary>
    void Update()
    {
        elapsed += Time.deltaTime;
        float t = time <= 0 ? 1 : Mathf.Clamp01(elapsed / time);
        if (kind == "punchScale")
        {
            float shake = t >= 1 ? 0 : (float)System.Math.Sin(t * System.Math.PI * 6) * (1 - t);
            transform.localScale = from + to * shake;
        }
        else if (kind == "moveTo") transform.position = t >= 1 ? to : Vector3.Lerp(from, to, t);
        else if (kind == "rotateTo") transform.rotation = t >= 1 ? Quaternion.Euler(to) : Quaternion.Lerp(fromRotation, Quaternion.Euler(to), t);
        if (t < 1) return;
        enabled = false;
        Destroy(this);
        if (!string.IsNullOrEmpty(onComplete) && onCompleteTarget != null) onCompleteTarget.SendMessage(onComplete, onCompleteParams);
    }
}
