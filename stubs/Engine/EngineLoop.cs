// Stand-in for Unity's player loop and scene manager: the scene's objects, the frame (FixedUpdate, Start, Update,
// coroutines, LateUpdate, end of frame, destroys, scene change) and the scene builders the host registers, since
// engine scenes are not written. Show() lists the active objects for the host's `show` (the stand-in for the screen).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public enum Phase { Update, EndOfFrame }

        static readonly List<GameObject> s_kObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_kBehaviours = new List<MonoBehaviour>();
        static readonly Dictionary<string, Action> s_kScenes = new Dictionary<string, Action>();
        static readonly List<KeyValuePair<Object, float>> s_kDestroys = new List<KeyValuePair<Object, float>>();
        static string s_strNextScene;
        static float s_fFixedTime;

        internal static void Register(GameObject pObj) { s_kObjects.Add(pObj); }
        internal static void Unregister(GameObject pObj) { s_kObjects.Remove(pObj); }
        internal static GameObject[] Objects() { return s_kObjects.ToArray(); }
        internal static void AddBehaviour(MonoBehaviour pBehaviour) { s_kBehaviours.Add(pBehaviour); }
        internal static void QueueDestroy(Object pObj, float fDelay) { s_kDestroys.Add(new KeyValuePair<Object, float>(pObj, Time.time + fDelay)); }
        internal static void QueueScene(string name) { s_strNextScene = name; }

        internal static void SetTemplate(GameObject pObj, bool isTemplate)
        {
            pObj.m_isTemplate = isTemplate;
            if (isTemplate) s_kObjects.Remove(pObj); else s_kObjects.Add(pObj);
            foreach (Transform pChild in pObj.transform.Children()) SetTemplate(pChild.gameObject, isTemplate);
        }

        public static void RegisterScene(string name, Action builder) { s_kScenes[name] = builder; }

        // Ends the scene's objects (but DontDestroyOnLoad ones) and builds the named scene at once.
        public static void LoadScene(string name)
        {
            s_strNextScene = null;
            foreach (GameObject pObj in Objects())
                if (pObj.transform.parent == null && !pObj.m_isKeepOnLoad) pObj.DestroyNow();
            Application.loadedLevelName = name;
            Action builder;
            // An unknown scene name throws here. Unity instead logs an error and loads nothing.
            if (!s_kScenes.TryGetValue(name, out builder)) throw new InvalidOperationException("no scene named " + name);
            builder();
        }

        // A fresh game: no objects, no time, no keys, no pending scene (the tests start each from here).
        public static void Reset()
        {
            foreach (GameObject pObj in Objects()) if (pObj.transform.parent == null) pObj.DestroyNow();
            s_kObjects.Clear();
            s_kBehaviours.Clear();
            s_kDestroys.Clear();
            s_strNextScene = null;
            s_fFixedTime = 0;
            Time.time = 0;
            Time.frameCount = 0;
            Input.s_kDown.Clear();
            CNJoystick.SetInput(0, 0);
            Errors.Clear();
            Application.isQuitting = false;
            Application.loadedLevelName = null;
        }

        public static void PressKey(KeyCode key) { Input.s_kDown.Add(key); }

        static bool IsRunning(MonoBehaviour pBehaviour) { return pBehaviour && pBehaviour.isActiveAndEnabled; }

        // What a script threw during a frame: logged, as Unity does, and kept for the tests to see.
        public static readonly List<Exception> Errors = new List<Exception>();

        static object Guard(Func<object> call)
        {
            try { return call(); }
            catch (Exception e) { Errors.Add(e); Debug.LogError(e); return null; }
        }

        static void Call(MonoBehaviour[] kList, string method)
        {
            foreach (MonoBehaviour pBehaviour in kList)
                if (IsRunning(pBehaviour)) Guard(() => Messages.Invoke(pBehaviour, method, null));
        }

        static void StepCoroutines(MonoBehaviour[] kList, Phase ePhase)
        {
            foreach (MonoBehaviour pBehaviour in kList)
            {
                if (!pBehaviour) continue;
                if (!pBehaviour.gameObject.activeInHierarchy) { pBehaviour.StopAllCoroutines(); continue; }
                foreach (Coroutine pRoutine in pBehaviour.m_kCoroutines.ToArray())
                    if (Guard(() => pRoutine.Step(ePhase)) as bool? != false) pBehaviour.m_kCoroutines.Remove(pRoutine);
            }
        }

        // One frame of deltaTime seconds.
        public static void Frame(float deltaTime)
        {
            s_kBehaviours.RemoveAll(b => !b);
            MonoBehaviour[] kList = s_kBehaviours.ToArray();
            Time.frameCount++;
            Time.deltaTime = Time.fixedDeltaTime;
            // The loop runs as many FixedUpdate steps as the frame's time needs, with no cap.
            // Unity limits the catch-up per frame with Time.maximumDeltaTime.
            while (s_fFixedTime + Time.fixedDeltaTime <= Time.time + deltaTime)
            {
                s_fFixedTime += Time.fixedDeltaTime;
                Call(kList, "FixedUpdate");
            }
            Time.time += deltaTime;
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour pBehaviour in kList)
                if (IsRunning(pBehaviour) && !pBehaviour.m_isStarted)
                {
                    pBehaviour.m_isStarted = true;
                    object pResult = Guard(() => Messages.Invoke(pBehaviour, "Start", null));
                    if (pResult is System.Collections.IEnumerator) pBehaviour.StartCoroutine((System.Collections.IEnumerator)pResult);
                }
            Call(kList, "Update");
            StepCoroutines(kList, Phase.Update);
            Call(kList, "LateUpdate");
            StepCoroutines(kList, Phase.EndOfFrame);
            foreach (KeyValuePair<Object, float> kPair in s_kDestroys.ToArray())
                if (kPair.Value <= Time.time)
                {
                    s_kDestroys.Remove(kPair);
                    Object.DestroyImmediate(kPair.Key);
                }
            Input.s_kDown.Clear();
            if (s_strNextScene != null) LoadScene(s_strNextScene);
        }

        public static void OnApplicationPause(bool isPause)
        {
            foreach (MonoBehaviour pBehaviour in s_kBehaviours.ToArray())
                if (pBehaviour) Messages.Invoke(pBehaviour, "OnApplicationPause", isPause);
        }

        // The screen, as text: each active object with its position and what its components show.
        public static string Show()
        {
            StringBuilder kText = new StringBuilder();
            foreach (GameObject pObj in Objects())
                if (pObj.transform.parent == null) Show(pObj, 0, kText);
            return kText.ToString();
        }

        static void Show(GameObject pObj, int iDepth, StringBuilder kText)
        {
            if (!pObj.activeSelf) return;
            kText.Append(new string(' ', iDepth * 2)).Append(pObj.name);
            if (pObj.transform.localPosition != Vector3.zero) kText.Append(" @").Append(pObj.transform.position);
            foreach (Component pComp in pObj.m_kComponents)
            {
                string strShown = pComp.Describe();
                if (strShown != null) kText.Append(" [").Append(strShown.Replace("\n", "\\n")).Append(']');
            }
            kText.Append('\n');
            foreach (Transform pChild in pObj.transform.Children()) Show(pChild.gameObject, iDepth + 1, kText);
        }
    }
}
