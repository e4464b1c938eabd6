// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour and the coroutine types (engine not
// available here): the scripting surface; the frame loop and message dispatch live in EngineHost.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go != null ? go.tr : null; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        internal override string GetName() { return go != null ? go.name : base.GetName(); }
        internal override void SetName(string value) { if (go != null) go.name = value; else base.SetName(value); }

        public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
        public Component GetComponent(string type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() where T : Component { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return go.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return go.GetComponentsInChildren<T>(includeInactive); }

        public Renderer renderer { get { return go.renderer; } }
        public Collider collider { get { return go.collider; } }
        public Animation animation { get { return go.animation; } }
        public AudioSource audio { get { return go.audio; } }
        public ParticleEmitter particleEmitter { get { return go.particleEmitter; } }

        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { go.BroadcastMessage(methodName, parameter, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { go.SendMessageUpwards(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        // On a MonoBehaviour that has had Awake on an active object, a change sends OnEnable/OnDisable.
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                var mb = this as MonoBehaviour;
                if (mb != null && mb.awoken && !destroyed && go.activeInHierarchy) EngineHost.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartByName(methodName, false, null); }
        public Coroutine StartCoroutine(string methodName, object value) { return StartByName(methodName, true, value); }

        Coroutine StartByName(string methodName, bool hasArg, object value)
        {
            var m = EngineHost.FindMethod(GetType(), methodName, hasArg);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such coroutine method on " + GetType().Name);
                return null;
            }
            IEnumerator routine;
            try { routine = (IEnumerator)m.Invoke(this, EngineHost.Args(m, hasArg, value)); }
            catch (Exception e) { EngineHost.Report(e); return null; }
            return EngineHost.StartCoroutine(this, routine, methodName);
        }

        // Stops the coroutines this behaviour started by that method name.
        public void StopCoroutine(string methodName) { EngineHost.StopCoroutines(this, c => c.method == methodName); }
        public void StopAllCoroutines() { EngineHost.StopCoroutines(this, c => true); }

        // Calls the method by name after time seconds of game time.
        public void Invoke(string methodName, float time) { EngineHost.AddInvoke(this, methodName, time); }
    }

    public class YieldInstruction { }

    // Returned by StartCoroutine; yielding it waits until that coroutine has ended.
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal bool done;
        internal object wait;        // what the routine yielded last
        internal double resumeAt;    // WaitForSeconds: game time to resume at
        internal int frame;          // frame of the last yield (everything waits at least one frame)
        internal Coroutine waiter;   // coroutine waiting for this one to end
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
