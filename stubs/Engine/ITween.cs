// Stand-in for iTween (Bob Berkebile's tween library): MoveTo and ScaleTo add an iTween component to the target that
// moves it linearly (the ease type is kept, not applied) and reaches the end value after delay + time; then it
// sends `oncomplete` (with `oncompleteparams`) by SendMessage to `oncompletetarget`, or to the target.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad, easeOutExpo, easeOutBounce, easeOutElastic, spring, punch }

    string m_strName;
    bool m_isScale;
    bool m_isLocal;
    Vector3 m_kFrom, m_kTo;
    float m_fTime = 1, m_fDelay, m_fStartTime;
    bool m_isRunning, m_isDone;
    string m_strOnComplete;
    GameObject m_pOnCompleteTarget;
    object m_pOnCompleteParams;
    public EaseType easeType = EaseType.easeOutExpo;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable kTable = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) kTable[args[i]] = args[i + 1];
        return kTable;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, false); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, true); }

    public static void StopByName(GameObject target, string name)
    {
        foreach (iTween pTween in target.GetComponents<iTween>())
            if (pTween.m_strName == name) pTween.Stop();
    }

    static void Launch(GameObject target, Hashtable args, bool isScale)
    {
        foreach (iTween pOther in target.GetComponents<iTween>())
            if (pOther.m_isScale == isScale) pOther.Stop();     // a new move (scale) replaces the running one
        iTween pTween = target.AddComponent<iTween>();
        pTween.m_isScale = isScale;
        // Only the keys read here act. Other iTween keys, such as looptype, onstart or onupdate,
        // are ignored, while iTween uses them.
        pTween.m_strName = args["name"] as string;
        pTween.m_isLocal = args["islocal"] is bool && (bool)args["islocal"];
        object pEnd = args[isScale ? "scale" : "position"];
        pTween.m_kTo = pEnd is Transform ? (isScale ? ((Transform)pEnd).localScale : ((Transform)pEnd).position) : (Vector3)pEnd;
        if (args["time"] != null) pTween.m_fTime = System.Convert.ToSingle(args["time"]);
        if (args["delay"] != null) pTween.m_fDelay = System.Convert.ToSingle(args["delay"]);
        if (args["easetype"] is EaseType) pTween.easeType = (EaseType)args["easetype"];
        pTween.m_strOnComplete = args["oncomplete"] as string;
        pTween.m_pOnCompleteTarget = args["oncompletetarget"] as GameObject ?? target;
        pTween.m_pOnCompleteParams = args["oncompleteparams"];
        pTween.m_fStartTime = Time.time;
    }

    void Stop()
    {
        m_isDone = true;
        DestroyImmediate(this);
    }

    Vector3 Value
    {
        get { return m_isScale ? transform.localScale : (m_isLocal ? transform.localPosition : transform.position); }
        set
        {
            if (m_isScale) transform.localScale = value;
            else if (m_isLocal) transform.localPosition = value;
            else transform.position = value;
        }
    }

    void Update()
    {
        if (m_isDone) return;
        float fElapsed = Time.time - m_fStartTime - m_fDelay;
        if (fElapsed < 0) return;
        if (!m_isRunning) { m_isRunning = true; m_kFrom = Value; }
        float t = m_fTime > 0 ? fElapsed / m_fTime : 1;
        Value = Vector3.Lerp(m_kFrom, m_kTo, t);
        if (t < 1) return;
        m_isDone = true;
        Destroy(this);
        if (!string.IsNullOrEmpty(m_strOnComplete) && m_pOnCompleteTarget) m_pOnCompleteTarget.SendMessage(m_strOnComplete, m_pOnCompleteParams);
    }
}
