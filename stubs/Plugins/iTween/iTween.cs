// Replaces iTween (global MonoBehaviour tweening library): MoveTo, MoveBy, FadeTo and FadeFrom run over engine frames
// (Time.deltaTime) with the keys the callers use: time, delay, easetype, path, position, x, y, z, islocal, amount,
// alpha, includechildren, oncomplete, oncompleteparams, oncompletetarget. The tween component sits on the target,
// sends oncomplete by SendMessage when it ends and then removes itself.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { easeInCubic, easeOutQuint, easeOutExpo } // easeOutExpo is iTween's default

    enum Kind { Move, Fade }

    // Builds the argument table from name/value pairs.
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, false, false); }

    // Moves by x/y/z (or amount) along the object's own axes.
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, true, false); }

    // Fades the alpha of renderer.material.color to alpha (children too unless includechildren is false).
    public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Fade, false, false); }

    // Sets the alpha at once, then fades back to the alpha the object had.
    public static void FadeFrom(GameObject target, float alpha, float time) { Launch(target, Hash("alpha", alpha, "time", time), Kind.Fade, false, true); }

    Kind kind;
    bool relative, isChild, begun;
    Hashtable args;
    float time = 1f, delay, elapsed;
    EaseType ease = EaseType.easeOutExpo;
    bool isLocal;
    List<Vector3> points;
    float fromAlpha, toAlpha;

    static void Launch(GameObject target, Hashtable raw, Kind kind, bool relative, bool from)
    {
        Hashtable args = new Hashtable();
        foreach (DictionaryEntry e in raw) args[e.Key.ToString().ToLowerInvariant()] = e.Value;
        if (kind == Kind.Fade && !(args.ContainsKey("includechildren") && !(bool)args["includechildren"]))
        {
            foreach (Transform child in target.transform)
            {
                Hashtable childArgs = (Hashtable)args.Clone();
                childArgs["ischild"] = true;
                Launch(child.gameObject, childArgs, kind, relative, from);
            }
        }
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.relative = relative;
        tween.args = args;
        tween.isChild = args.ContainsKey("ischild");
        if (args.ContainsKey("time")) tween.time = Convert.ToSingle(args["time"]);
        if (args.ContainsKey("delay")) tween.delay = Convert.ToSingle(args["delay"]);
        if (args.ContainsKey("islocal")) tween.isLocal = (bool)args["islocal"];
        object ease = args["easetype"];
        if (ease is EaseType) tween.ease = (EaseType)ease;
        else if (ease != null) tween.ease = (EaseType)Enum.Parse(typeof(EaseType), ease.ToString(), true);
        if (from)
        {
            // FadeFrom shows the start alpha at once and fades back to the current one.
            tween.toAlpha = GetAlpha(target);
            tween.fromAlpha = tween.TargetAlpha();
            SetAlpha(target, tween.fromAlpha);
            tween.begun = true;
        }
    }

    void Update()
    {
        if (args == null) { Destroy(this); return; } // a copy made by Instantiate carries no tween
        elapsed += Time.deltaTime;
        if (elapsed < delay) return;
        if (!begun) { Begin(); begun = true; }
        float t = time > 0f ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
        Apply(Ease(ease, t));
        if (t < 1f) return;
        Complete();
        Destroy(this);
    }

    // Reads the start values when the tween starts moving (after the delay), as iTween does.
    void Begin()
    {
        if (kind == Kind.Fade)
        {
            fromAlpha = GetAlpha(gameObject);
            toAlpha = TargetAlpha();
            return;
        }
        Vector3 start = isLocal ? transform.localPosition : transform.position;
        points = new List<Vector3> { start };
        if (relative)
        {
            Vector3 amount = args["amount"] is Vector3 ? (Vector3)args["amount"] : Vector3.zero;
            amount = Axes(amount);
            points.Add(start + (isLocal ? transform.localRotation : transform.rotation) * amount);
        }
        else if (args["path"] is Vector3[]) points.AddRange((Vector3[])args["path"]);
        else points.Add(Axes(args["position"] is Vector3 ? (Vector3)args["position"] : start));
    }

    // Overrides the components of v that the x, y and z keys give.
    Vector3 Axes(Vector3 v)
    {
        if (args.ContainsKey("x")) v.x = Convert.ToSingle(args["x"]);
        if (args.ContainsKey("y")) v.y = Convert.ToSingle(args["y"]);
        if (args.ContainsKey("z")) v.z = Convert.ToSingle(args["z"]);
        return v;
    }

    float TargetAlpha()
    {
        object a = args.ContainsKey("alpha") ? args["alpha"] : args["amount"];
        return a != null ? Convert.ToSingle(a) : 0f;
    }

    void Apply(float e)
    {
        if (kind == Kind.Fade) { SetAlpha(gameObject, fromAlpha + (toAlpha - fromAlpha) * e); return; }
        Vector3 p = PointOnPath(e);
        if (isLocal) transform.localPosition = p; else transform.position = p;
    }

    // The point at fraction e of the path's length, going through the points in order (straight between them).
    Vector3 PointOnPath(float e)
    {
        float total = 0f;
        for (int i = 1; i < points.Count; i++) total += Vector3.Distance(points[i - 1], points[i]);
        if (total <= 0f) return points[points.Count - 1];
        float d = e * total;
        for (int i = 1; i < points.Count; i++)
        {
            float len = Vector3.Distance(points[i - 1], points[i]);
            if ((d <= len || i == points.Count - 1) && len > 0f) return points[i - 1] + (points[i] - points[i - 1]) * (d / len);
            d -= len;
        }
        return points[points.Count - 1];
    }

    void Complete()
    {
        if (isChild || !args.ContainsKey("oncomplete")) return;
        string method = args["oncomplete"].ToString();
        GameObject target = args["oncompletetarget"] as GameObject;
        if (target == null) target = gameObject;
        object parameter = args["oncompleteparams"];
        if (parameter != null) target.SendMessage(method, parameter, SendMessageOptions.DontRequireReceiver);
        else target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
    }

    static float GetAlpha(GameObject go)
    {
        Renderer r = go.renderer;
        return r != null ? r.material.color.a : 1f;
    }

    static void SetAlpha(GameObject go, float alpha)
    {
        Renderer r = go.renderer;
        if (r == null) return;
        Color c = r.material.color;
        c.a = alpha;
        r.material.color = c;
    }

    // Penner's curves as iTween has them, on t from 0 to 1.
    static float Ease(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeOutQuint: t -= 1f; return t * t * t * t * t + 1f;
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            default: return t;
        }
    }
}
