// Stand-in for NGUI (Tasharen's UI plug-in): widgets keep the values set on them (label text, sprite name, color,
// toggle and bar values); UIButton.OnClick runs its onClick delegates (the host's `tap`); UIGrid and UITable order
// their children; UICenterOnChild.CenterOn fires onCenter and onFinished; tweens reach their end value after their
// duration and then fire their finished callbacks.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// A method to run: a C# delegate, or a method named on a MonoBehaviour (the inspector's form).
public class EventDelegate
{
    public delegate void Callback();
    readonly Callback m_pCallback;
    readonly MonoBehaviour m_pTarget;
    readonly string m_strMethod;

    public EventDelegate(Callback call) { m_pCallback = call; }
    public EventDelegate(MonoBehaviour target, string methodName) { m_pTarget = target; m_strMethod = methodName; }

    public void Execute()
    {
        if (m_pCallback != null) m_pCallback();
        else if (m_pTarget) Messages.Invoke(m_pTarget, m_strMethod, null);
    }
    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate pDelegate in list.ToArray()) pDelegate.Execute();
    }
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        EventDelegate pDelegate = new EventDelegate(callback);
        list.Add(pDelegate);
        return pDelegate;
    }
}

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent)
    {
        GameObject pChild = new GameObject("GameObject");
        Place(pChild, parent);
        return pChild;
    }
    // The prefab instantiated under parent, at its origin (the copy keeps the "(Clone)" name, as in NGUI).
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject pChild = Object.Instantiate(prefab);
        Place(pChild, parent);
        return pChild;
    }
    static void Place(GameObject pChild, GameObject parent)
    {
        pChild.transform.SetParent(parent.transform, false);
        pChild.transform.localPosition = Vector3.zero;
        pChild.transform.localScale = Vector3.one;
        pChild.layer = parent.layer;
    }
}

public class UIFont : MonoBehaviour { }
public class UIAtlas : MonoBehaviour { }

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public float alpha { get { return color.a; } set { color.a = value; } }
    int m_iWidth = 100;
    public virtual int width { get { return m_iWidth; } set { m_iWidth = value; } }
}

public class UILabel : UIWidget
{
    public string text = "";
    public UIFont bitmapFont;
    public Color effectColor = Color.black;
    public Color gradientTop = Color.white;
    public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
    public bool applyGradient;

    // Plainly from the text: 10 pixels a character, 20 for a wide (CJK) one.
    public override int width
    {
        get { return text == null ? 0 : text.Sum(c => c >= 0x1100 ? 20 : 10); }
        // The set value is dropped in this stub; in NGUI, setting width resizes the widget.
        set { }
    }
    internal override string Describe() { return enabled && !string.IsNullOrEmpty(text) ? text : null; }
}

public class UISprite : UIWidget
{
    public string spriteName;
    public UIAtlas atlas;
    /// <summary>
    /// Empty in this stub; in NGUI it sizes the sprite to its atlas pixels.
    /// </summary>
    public void MakePixelPerfect() { }
    internal override string Describe() { return enabled && !string.IsNullOrEmpty(spriteName) ? spriteName : null; }
}

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
    string m_strNormalSprite;

    // The sprite the button shows when idle: set on the object's UISprite.
    public string normalSprite
    {
        get { return m_strNormalSprite; }
        set { m_strNormalSprite = value; GetComponent<UISprite>().spriteName = value; }
    }

    void OnClick() { if (isActiveAndEnabled) EventDelegate.Execute(onClick); }
}

public class UIToggle : MonoBehaviour
{
    public bool value;
    void OnClick() { if (isActiveAndEnabled) value = !value; }
    internal override string Describe() { return value ? "on" : "off"; }
}

public class UIInput : MonoBehaviour
{
    UILabel m_pLabel;
    string m_strValue = "";

    // The label that shows the value: the child "Label" unless one was set.
    public UILabel label
    {
        get { if (!m_pLabel) m_pLabel = transform.Find("Label").GetComponent<UILabel>(); return m_pLabel; }
        set { m_pLabel = value; }
    }
    public string value
    {
        get { return m_strValue; }
        set { m_strValue = value ?? ""; label.text = m_strValue; }
    }
}

public class UIProgressBar : MonoBehaviour
{
    float m_fValue = 1;
    public float value { get { return m_fValue; } set { m_fValue = Mathf.Clamp01(value); } }
    internal override string Describe() { return m_fValue.ToString("0.00"); }
}

// UIGrid and UITable: the children in sibling order; Reposition sorts them by name (stably) and lays them out.
public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200;

    public List<Transform> GetChildList() { return transform.Children().ToList(); }
    // A child the scene lacks is made blank, as Transform.GetChild does.
    public Transform GetChild(int index) { return transform.GetChild(index); }
    public int GetIndex(Transform trans) { return GetChildList().IndexOf(trans); }
    /// <summary>
    /// This stub always sorts by name; NGUI's UIGrid sorts only as its sorting setting asks.
    /// </summary>
    public void Reposition() { Layout.SortByName(transform, cellWidth, 0); }
}

public class UITable : MonoBehaviour
{
    public Vector2 padding = Vector2.zero;

    public List<Transform> GetChildList() { return transform.Children().ToList(); }
    public void Reposition() { Layout.SortByName(transform, 0, -100 - padding.y); }
}

static class Layout
{
    // Orders the children by name (equal names keep their order) and places the i-th at i * (dx, dy).
    internal static void SortByName(Transform pParent, float dx, float dy)
    {
        List<Transform> kSorted = pParent.m_kChildren.OrderBy(t => t.name, System.StringComparer.Ordinal).ToList();
        pParent.m_kChildren.Clear();
        pParent.m_kChildren.AddRange(kSorted);
        for (int i = 0; i < kSorted.Count; i++)
            kSorted[i].localPosition = new Vector3(i * dx, i * dy, kSorted[i].localPosition.z);
    }
}

public class UIScrollView : MonoBehaviour
{
    /// <summary>
    /// Empty in this stub; in NGUI it moves the view back to its start.
    /// </summary>
    public void ResetPosition() { }
}

public class UIDragScrollView : MonoBehaviour { }

public static class UIDrawCall
{
    public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }
}

public class UIPanel : MonoBehaviour
{
    public Vector2 clipOffset;
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    public float alpha = 1;
}

// Centers a child in the scroll view's panel (the parent's UIPanel): sets clipOffset, fires onCenter and onFinished.
public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);
    public delegate void OnFinished();
    public OnCenterCallback onCenter;
    public OnFinished onFinished;
    public float springStrength = 8;
    public GameObject centeredObject { get; private set; }

    public void CenterOn(Transform target)
    {
        if (target == null) return;
        centeredObject = target.gameObject;
        if (transform.parent != null)
            transform.parent.GetComponent<UIPanel>().clipOffset = (Vector2)(transform.localPosition + target.localPosition);
        if (onCenter != null) onCenter(centeredObject);
        if (onFinished != null) onFinished();
    }
}

// Tweens play only when asked (Play, PlayForward, PlayReverse) and move their factor by deltaTime / duration while
// enabled; at the end they apply the end value, disable themselves and fire onFinished and eventReceiver's
// callWhenFinished. A tween whose from and to are equal (a blank one) leaves its value alone: it only keeps the time.
public abstract class UITweener : MonoBehaviour
{
    public float duration = 1;
    public float delay;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    public GameObject eventReceiver;
    public string callWhenFinished;

    float m_fFactor;
    int m_iDirection = 1;
    bool m_isPlaying;
    float m_fDelayLeft;

    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }
    public void Play(bool forward)
    {
        m_iDirection = forward ? 1 : -1;
        m_isPlaying = true;
        m_fDelayLeft = delay;
        enabled = true;
    }
    public void ResetToBeginning()
    {
        m_fFactor = m_iDirection < 0 ? 1 : 0;
        Sample();
    }

    /// <summary>
    /// Nothing runs until Play in this stub; in NGUI an enabled tween plays on its own.
    /// </summary>
    void Update()
    {
        if (!m_isPlaying) return;
        if (m_fDelayLeft > 0) { m_fDelayLeft -= Time.deltaTime; return; }
        m_fFactor += m_iDirection * (duration > 0 ? Time.deltaTime / duration : 1);
        bool isEnd = m_iDirection > 0 ? m_fFactor >= 1 : m_fFactor <= 0;
        m_fFactor = Mathf.Clamp01(m_fFactor);
        Sample();
        if (!isEnd) return;
        m_isPlaying = false;
        enabled = false;
        EventDelegate.Execute(onFinished);
        if (eventReceiver && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished, this);
    }

    void Sample() { if (!IsBlank()) Apply(m_fFactor); }
    internal abstract bool IsBlank();
    internal abstract void Apply(float t);
}

public class TweenAlpha : UITweener
{
    public float from = 1, to = 1;
    internal override bool IsBlank() { return from == to; }
    internal override void Apply(float t)
    {
        float value = Mathf.Lerp(from, to, t);
        foreach (UIWidget pWidget in GetComponents<UIWidget>()) pWidget.alpha = value;
        foreach (UIPanel pPanel in GetComponents<UIPanel>()) pPanel.alpha = value;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    internal override bool IsBlank() { return from == to; }
    internal override void Apply(float t) { transform.localPosition = Vector3.Lerp(from, to, t); }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;
    internal override bool IsBlank() { return from == to; }
    internal override void Apply(float t) { transform.localScale = Vector3.Lerp(from, to, t); }
}
