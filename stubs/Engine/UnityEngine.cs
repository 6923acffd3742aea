// Stand-in for the Unity engine's scene objects (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, coroutines): names, parents, children, active state, components, the lifecycle messages and SendMessage.
// An object looked up by path that the scene lacks is made blank; GetComponent adds a blank stand-in component.
// The frame loop that drives them is EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }

    public class Object
    {
        internal bool m_isDestroyed;
        string m_strName = "";
        public virtual string name { get { return m_strName; } set { m_strName = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.m_isDestroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool isNullA = !a, isNullB = !b;
            if (isNullA || isNullB) return isNullA && isNullB;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static Object Instantiate(Object original) { return GameObject.CloneObject(original, Vector3.zero, false); }
        /// <summary>
        /// The rotation argument is ignored here; Unity applies it to the copy.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return GameObject.CloneObject(original, position, true); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static void Destroy(Object obj) { Destroy(obj, 0); }
        public static void Destroy(Object obj, float t) { if (obj) EngineLoop.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj)
        {
            if (!obj) return;
            GameObject pObj = obj as GameObject;
            if (pObj != null) pObj.DestroyNow();
            else if (obj is Component) ((Component)obj).DestroyNow();
        }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject pObj = obj as GameObject ?? (obj is Component ? ((Component)obj).gameObject : null);
            if (pObj != null) pObj.transform.root.gameObject.m_isKeepOnLoad = true;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> kList = new List<T>();
            foreach (GameObject pObj in EngineLoop.Objects())
                foreach (Component pComp in pObj.m_kComponents)
                    if (pComp is T && pComp) kList.Add(pComp as T);
            return kList.ToArray();
        }
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject pObj in EngineLoop.Objects())
                foreach (Component pComp in pObj.m_kComponents)
                    if (type.IsInstanceOfType(pComp) && pComp) return pComp;
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_kComponents = new List<Component>();
        internal bool m_isActive = true;
        internal bool m_isTemplate;
        internal bool m_isKeepOnLoad;
        Transform m_pTransform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool isTemplate)
        {
            this.name = name;
            m_isTemplate = isTemplate;
            m_pTransform = new Transform();
            m_pTransform.m_pGameObject = this;
            m_kComponents.Add(m_pTransform);
            if (!isTemplate) EngineLoop.Register(this);
        }

        public Transform transform { get { return m_pTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_isActive; } }
        public bool activeInHierarchy { get { return m_isActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public string tag = "Untagged";
        public int layer;

        /// <summary>
        /// Unity also calls OnEnable or OnDisable when the state changes; here activation only runs
        /// Awake on the tree, and deactivation runs nothing.
        /// </summary>
        public void SetActive(bool value)
        {
            m_isActive = value;
            if (value && activeInHierarchy) AwakeTree();
        }

        internal void AwakeTree()
        {
            if (m_isTemplate) return;
            foreach (Component pComp in m_kComponents.ToArray())
            {
                MonoBehaviour pBehaviour = pComp as MonoBehaviour;
                if (pBehaviour != null) pBehaviour.DoAwake();
            }
            foreach (Transform pChild in transform.Children())
                if (pChild.gameObject.m_isActive) pChild.gameObject.AwakeTree();
        }

        // A stand-in component type (engine or plug-in) is made when asked for; the game's own are only found.
        internal static bool IsStandIn(Type type)
        {
            return type.Assembly == typeof(GameObject).Assembly && !type.IsAbstract && type != typeof(Component)
                && type != typeof(Behaviour) && type != typeof(MonoBehaviour) && typeof(Component).IsAssignableFrom(type);
        }

        public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
        public Component GetComponent(Type type)
        {
            foreach (Component pComp in m_kComponents)
                if (type.IsInstanceOfType(pComp) && !pComp.m_isDestroyed) return pComp;
            return IsStandIn(type) ? AddComponent(type) : null;
        }
        public T[] GetComponents<T>() where T : class
        {
            List<T> kList = new List<T>();
            foreach (Component pComp in m_kComponents) if (pComp is T && !pComp.m_isDestroyed) kList.Add(pComp as T);
            return kList.ToArray();
        }
        public T[] GetComponentsInChildren<T>() where T : class { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
        {
            List<T> kList = new List<T>();
            CollectInChildren(kList, includeInactive);
            return kList.ToArray();
        }
        void CollectInChildren<T>(List<T> kList, bool includeInactive) where T : class
        {
            if (!includeInactive && !activeInHierarchy) return;
            kList.AddRange(GetComponents<T>());
            foreach (Transform pChild in transform.Children()) pChild.gameObject.CollectInChildren(kList, includeInactive);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component pComp = (Component)Activator.CreateInstance(type);
            pComp.m_pGameObject = this;
            m_kComponents.Add(pComp);
            // Unity fills no fields on AddComponent; here a game component's null serialized
            // fields are wired by Inspector.FillFields before its Awake runs.
            if (pComp is MonoBehaviour && !IsStandIn(type)) Inspector.FillFields(pComp);
            if (!m_isTemplate && activeInHierarchy && pComp is MonoBehaviour) ((MonoBehaviour)pComp).DoAwake();
            return pComp;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        /// <summary>
        /// Unity logs an error when no component receives the message (its default RequireReceiver
        /// option); here a method no component has is silently skipped.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component pComp in m_kComponents.ToArray())
                if (pComp is MonoBehaviour && !pComp.m_isDestroyed) Messages.Invoke(pComp, methodName, value);
        }

        // Finds by path ("/Root/Child", "Name", "A/B"); a missing object is made blank, as the scene would hold it.
        public static GameObject Find(string name)
        {
            string strPath = name.TrimStart('/');
            string[] kParts = strPath.Split('/');
            GameObject pFound = null;
            foreach (GameObject pObj in EngineLoop.Objects())
                if (pObj.name == kParts[0] && (pObj.transform.parent == null || !name.StartsWith("/")))
                {
                    // Unity's Find sees only active objects; here an inactive match is kept when
                    // no active one exists, and a root wins over a child.
                    if (pFound == null || (!pFound.activeInHierarchy && pObj.activeInHierarchy) || (pFound.transform.parent != null && pObj.transform.parent == null)) pFound = pObj;
                }
            // Unity gives null when nothing matches; here a blank root object of that name is
            // made.
            if (pFound == null) pFound = new GameObject(kParts[0]);
            if (kParts.Length == 1) return pFound;
            return pFound.transform.FindChild(strPath.Substring(kParts[0].Length + 1)).gameObject;
        }

        internal void DestroyNow()
        {
            if (m_isDestroyed) return;
            foreach (Transform pChild in transform.Children()) pChild.gameObject.DestroyNow();
            foreach (Component pComp in m_kComponents.ToArray()) if (!(pComp is Transform)) pComp.DestroyNow();
            m_isDestroyed = true;
            transform.m_isDestroyed = true;
            if (transform.parent != null) transform.parent.m_kChildren.Remove(transform);
            EngineLoop.Unregister(this);
        }

        // Instantiate: a deep copy of the object's tree with its components' serialized field values.
        internal static Object CloneObject(Object original, Vector3 position, bool isPlaced)
        {
            GameObject pSource = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (pSource == null) throw new ArgumentException("Instantiate takes a GameObject or a Component");
            Dictionary<Object, Object> kMap = new Dictionary<Object, Object>();
            GameObject pCopy = pSource.CopyTree(kMap, null);
            pCopy.name = pSource.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> kPair in kMap)
                if (kPair.Key is Component && !(kPair.Key is Transform)) Inspector.CopyFields((Component)kPair.Key, (Component)kPair.Value, kMap);
            if (isPlaced) pCopy.transform.position = position;
            else pCopy.transform.localPosition = pSource.transform.localPosition;
            if (pCopy.activeInHierarchy) pCopy.AwakeTree();
            return original is Component ? kMap[original] : pCopy;
        }

        GameObject CopyTree(Dictionary<Object, Object> kMap, Transform pParent)
        {
            GameObject pCopy = new GameObject(name, false);
            pCopy.m_isActive = m_isActive;
            pCopy.tag = tag;
            pCopy.layer = layer;
            kMap[this] = pCopy;
            kMap[transform] = pCopy.transform;
            pCopy.transform.localPosition = transform.localPosition;
            pCopy.transform.localScale = transform.localScale;
            pCopy.transform.localRotation = transform.localRotation;
            if (pParent != null) pCopy.transform.SetParentRaw(pParent);
            foreach (Component pComp in m_kComponents)
            {
                if (pComp is Transform || pComp.m_isDestroyed) continue;
                Component pNew = (Component)Activator.CreateInstance(pComp.GetType());
                pNew.m_pGameObject = pCopy;
                pCopy.m_kComponents.Add(pNew);
                kMap[pComp] = pNew;
            }
            foreach (Transform pChild in transform.Children()) pChild.gameObject.CopyTree(kMap, pCopy.transform);
            return pCopy;
        }
    }

    public class Component : Object
    {
        internal GameObject m_pGameObject;
        public GameObject gameObject { get { return m_pGameObject; } }
        public Transform transform { get { return m_pGameObject.transform; } }
        public override string name { get { return m_pGameObject.name; } set { m_pGameObject.name = value; } }
        public string tag { get { return m_pGameObject.tag; } set { m_pGameObject.tag = value; } }
        public T GetComponent<T>() where T : class { return m_pGameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_pGameObject.GetComponent(type); }
        public T[] GetComponents<T>() where T : class { return m_pGameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class { return m_pGameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName) { m_pGameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_pGameObject.SendMessage(methodName, value); }

        // What `show` prints for this component: a label's text, a sprite's name, ...; null prints nothing.
        internal virtual string Describe() { return null; }

        internal virtual void DestroyNow()
        {
            if (m_isDestroyed) return;
            MonoBehaviour pBehaviour = this as MonoBehaviour;
            if (pBehaviour != null && pBehaviour.m_isAwoken) Messages.Invoke(this, "OnDestroy", null);
            m_isDestroyed = true;
            m_pGameObject.m_kComponents.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool m_isEnabled = true;
        public bool enabled { get { return m_isEnabled; } set { m_isEnabled = value; OnEnabledChanged(); } }
        public bool isActiveAndEnabled { get { return m_isEnabled && gameObject.activeInHierarchy; } }
        internal virtual void OnEnabledChanged() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_isAwoken;
        internal bool m_isStarted;
        internal readonly List<Coroutine> m_kCoroutines = new List<Coroutine>();

        internal void DoAwake()
        {
            if (m_isAwoken || m_isDestroyed) return;
            m_isAwoken = true;
            EngineLoop.AddBehaviour(this);
            Messages.Invoke(this, "Awake", null);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine pRoutine = new Coroutine(this, routine);
            if (!pRoutine.Step(EngineLoop.Phase.Update)) m_kCoroutines.Add(pRoutine);
            return pRoutine;
        }
        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)Messages.Invoke(this, methodName, null));
        }
        public void StopAllCoroutines() { foreach (Coroutine pRoutine in m_kCoroutines) pRoutine.m_isDone = true; m_kCoroutines.Clear(); }
        public static void print(object message) { Debug.Log(message); }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_pParent;
        internal readonly List<Transform> m_kChildren = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get { return m_pParent; }
            set { Vector3 kWorld = position; SetParentRaw(value); position = kWorld; }
        }
        public void SetParent(Transform pParent) { parent = pParent; }
        public void SetParent(Transform pParent, bool worldPositionStays)
        {
            if (worldPositionStays) parent = pParent; else SetParentRaw(pParent);
        }
        internal void SetParentRaw(Transform pParent)
        {
            if (m_pParent != null) m_pParent.m_kChildren.Remove(this);
            m_pParent = pParent;
            if (pParent != null) pParent.m_kChildren.Add(this);
            if (pParent != null && pParent.gameObject.m_isTemplate != gameObject.m_isTemplate) EngineLoop.SetTemplate(gameObject, pParent.gameObject.m_isTemplate);
            if (gameObject.activeInHierarchy) gameObject.AwakeTree();
        }

        public Vector3 position
        {
            // Unity's position applies the parents' rotation and scale; here it is the plain sum
            // of local positions, e.g. a parent at (1, 2, 0) and a local (0.5, 0, 0) give (1.5, 2,
            // 0).
            get { return m_pParent == null ? localPosition : m_pParent.position + localPosition; }
            set { localPosition = m_pParent == null ? value : value - m_pParent.position; }
        }
        public Transform root { get { return m_pParent == null ? this : m_pParent.root; } }
        public int childCount { get { return m_kChildren.Count; } }
        /// <summary>
        /// Unity's Translate moves along the object's own axes by default; here rotation is ignored
        /// and the delta is added to localPosition.
        /// </summary>
        public void Translate(float x, float y, float z) { localPosition += new Vector3(x, y, z); }
        public void Translate(Vector3 kDelta) { localPosition += kDelta; }

        internal Transform[] Children() { return m_kChildren.ToArray(); }
        public IEnumerator GetEnumerator() { return Children().GetEnumerator(); }

        // A child that the scene lacks is made blank, so that what the code looks up is there.
        public Transform GetChild(int index)
        {
            while (m_kChildren.Count <= index) new GameObject(m_kChildren.Count.ToString(), gameObject.m_isTemplate).transform.SetParentRaw(this);
            return m_kChildren[index];
        }
        public Transform FindChild(string name) { return Find(name); }
        public Transform Find(string name)
        {
            Transform pCur = this;
            foreach (string strPart in name.Split('/'))
            {
                Transform pNext = null;
                foreach (Transform pChild in pCur.m_kChildren) if (pChild.name == strPart) { pNext = pChild; break; }
                // Unity's Find gives null for a missing child; here each missing path part is made
                // as a blank child, so the result is never null.
                if (pNext == null)
                {
                    pNext = new GameObject(strPart, gameObject.m_isTemplate).transform;
                    pNext.SetParentRaw(pCur);
                }
                pCur = pNext;
            }
            return pCur;
        }
        internal override void DestroyNow() { gameObject.DestroyNow(); }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_fSeconds;
        public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // A running coroutine: a stack of nested IEnumerators and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour m_pOwner;
        readonly Stack<IEnumerator> m_kStack = new Stack<IEnumerator>();
        object m_pWait;
        float m_fResumeTime;
        internal bool m_isDone;

        internal Coroutine(MonoBehaviour pOwner, IEnumerator routine)
        {
            m_pOwner = pOwner;
            if (routine != null) m_kStack.Push(routine); else m_isDone = true;
        }

        bool IsReady(EngineLoop.Phase ePhase)
        {
            if (m_pWait is WaitForEndOfFrame) return ePhase == EngineLoop.Phase.EndOfFrame;
            if (ePhase == EngineLoop.Phase.EndOfFrame) return false;
            if (m_pWait is WaitForSeconds) return Time.time >= m_fResumeTime;
            if (m_pWait is WWW) return ((WWW)m_pWait).isDone;
            if (m_pWait is Coroutine) return ((Coroutine)m_pWait).m_isDone;
            return true;
        }

        // Runs the routine until its next wait; true when it has ended.
        internal bool Step(EngineLoop.Phase ePhase)
        {
            if (m_isDone) return true;
            if (m_pWait != null && !IsReady(ePhase)) return false;
            m_pWait = null;
            while (m_kStack.Count > 0)
            {
                if (!m_pOwner || m_isDone) { m_isDone = true; return true; }
                IEnumerator pTop = m_kStack.Peek();
                if (!pTop.MoveNext()) { m_kStack.Pop(); continue; }
                object pYield = pTop.Current;
                if (pYield is IEnumerator) { m_kStack.Push((IEnumerator)pYield); continue; }
                m_pWait = pYield ?? this;
                if (pYield is WaitForSeconds) m_fResumeTime = Time.time + ((WaitForSeconds)pYield).m_fSeconds;
                if (pYield is Coroutine && ((Coroutine)pYield).m_isDone) continue;
                return false;
            }
            m_isDone = true;
            return true;
        }
    }

    // Calls a message (Start, Update, OnClick, ...) on a component by name, private methods included.
    internal static class Messages
    {
        static readonly Dictionary<string, MethodInfo> s_kCache = new Dictionary<string, MethodInfo>();

        internal static MethodInfo Find(Type type, string methodName)
        {
            string strKey = type.FullName + ":" + methodName;
            MethodInfo pMethod;
            if (s_kCache.TryGetValue(strKey, out pMethod)) return pMethod;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && pMethod == null; t = t.BaseType)
                foreach (MethodInfo pInfo in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (pInfo.Name == methodName && pInfo.GetParameters().Length <= 1) { pMethod = pInfo; break; }
            s_kCache[strKey] = pMethod;
            return pMethod;
        }

        internal static object Invoke(Component pComp, string methodName, object value)
        {
            MethodInfo pMethod = Find(pComp.GetType(), methodName);
            if (pMethod == null) return null;
            object[] kArgs = pMethod.GetParameters().Length == 0 ? null : new object[] { value };
            try { return pMethod.Invoke(pComp, kArgs); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }
    }

    // The inspector's part: fields that a scene would have wired, and Instantiate's copy of serialized fields.
    internal static class Inspector
    {
        internal const int ARRAY_SIZE = 4;

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo pField in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((pField.IsPublic || pField.IsDefined(typeof(SerializeField), false)) && !pField.IsInitOnly && !pField.IsNotSerialized) yield return pField;
        }

        static bool IsWirable(Type type)
        {
            return type == typeof(GameObject) || type == typeof(Transform) || GameObject.IsStandIn(type);
        }

        static object MakeFor(Type type, Transform pParent, string name)
        {
            Transform pChild = pParent.Find(name);
            if (type == typeof(GameObject)) return pChild.gameObject;
            if (type == typeof(Transform)) return pChild;
            return pChild.gameObject.GetComponent(type);
        }

        internal static void FillFields(Component pComp)
        {
            foreach (FieldInfo pField in SerializedFields(pComp.GetType()))
            {
                if (pField.GetValue(pComp) != null) continue;
                Type type = pField.FieldType;
                if (IsWirable(type)) pField.SetValue(pComp, MakeFor(type, pComp.transform, pField.Name));
                else if (typeof(MonoBehaviour).IsAssignableFrom(type)) pField.SetValue(pComp, Object.FindObjectOfType(type));
                else if (type.IsArray && IsWirable(type.GetElementType()))
                {
                    Array kArray = Array.CreateInstance(type.GetElementType(), ARRAY_SIZE);
                    Transform pHolder = pComp.transform.Find(pField.Name);
                    for (int i = 0; i < ARRAY_SIZE; i++) kArray.SetValue(MakeFor(type.GetElementType(), pHolder, i.ToString()), i);
                    pField.SetValue(pComp, kArray);
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> kMap)
        {
            Object pObj = value as Object;
            Object pCopy;
            if (pObj != null && kMap.TryGetValue(pObj, out pCopy)) return pCopy;
            return value;
        }

        internal static void CopyFields(Component pSource, Component pCopy, Dictionary<Object, Object> kMap)
        {
            for (Type t = pSource.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo pField in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool isEngine = t.Assembly == typeof(Object).Assembly;
                    if (pField.IsInitOnly || pField.IsLiteral || t == typeof(MonoBehaviour)) continue;
                    if (!isEngine && !pField.IsPublic && !pField.IsDefined(typeof(SerializeField), false)) continue;
                    object value = pField.GetValue(pSource);
                    if (value is Array && ((Array)value).Rank == 1)
                    {
                        Array kArray = (Array)((Array)value).Clone();
                        for (int i = 0; i < kArray.Length; i++) kArray.SetValue(Remap(kArray.GetValue(i), kMap), i);
                        value = kArray;
                    }
                    else if (value is IList && value.GetType().IsGenericType)
                    {
                        IList kList = (IList)Activator.CreateInstance(value.GetType());
                        foreach (object pItem in (IList)value) kList.Add(Remap(pItem, kMap));
                        value = kList;
                    }
                    else value = Remap(value, kMap);
                    pField.SetValue(pCopy, value);
                }
        }
    }
}
