// The engine's own part of the stand-in for Unity: the frame loop that the host program drives
// (messages, coroutines, keys, time), the scenes it registers and the layers it names. Also the
// stand-ins for Unity's Coroutine, WaitForSeconds, CustomYieldInstruction, Time, Input and KeyCode.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static readonly List<Action> loads = new List<Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();

        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static readonly List<string> layers = new List<string> { "Default" };
        public static bool quit;

        // One frame: scenes loaded in the last one, Starts still pending, Update, coroutines, LateUpdate.
        public static void Frame(float pDeltaTime, params KeyCode[] pKeys)
        {
            Time.deltaTime = pDeltaTime;
            Time.time += pDeltaTime;
            keys.UnionWith(pKeys);
            Action[] lLoads = loads.ToArray();
            loads.Clear();
            Array.ForEach(lLoads, l => l());
            for (int i = 0; i < behaviours.Count; i++)
            {
                MonoBehaviour lBehaviour = behaviours[i];
                if (!lBehaviour.started && lBehaviour.gameObject.activeInHierarchy)
                {
                    lBehaviour.started = true;
                    Send(lBehaviour, "Start");
                }
            }
            SendAll("Update");
            foreach (Coroutine lCoroutine in coroutines.ToList())
            {
                if (coroutines.Contains(lCoroutine) && !Run(lCoroutine.Step))
                {
                    coroutines.Remove(lCoroutine);
                }
            }
            SendAll("LateUpdate");
            keys.Clear();
        }

        // Destroys every object, so that a new scene starts afresh.
        public static void Clear()
        {
            GameObject.all.Where(o => o.transform.parent == null).ToList().ForEach(Object.Destroy);
            Time.time = 0f;
            quit = false;
            loads.Clear();
        }

        private static void SendAll(string pMessage)
        {
            foreach (MonoBehaviour lBehaviour in behaviours.ToList())
            {
                if (lBehaviour.started && lBehaviour && lBehaviour.gameObject.activeInHierarchy)
                {
                    Send(lBehaviour, pMessage);
                }
            }
        }

        // Awakes what became active: children before their parent, siblings in order.
        internal static void Awaken(GameObject pObject)
        {
            foreach (Transform lChild in pObject.transform.children.ToList())
            {
                if (lChild.gameObject.activeSelf)
                {
                    Awaken(lChild.gameObject);
                }
            }
            foreach (MonoBehaviour lBehaviour in pObject.components.OfType<MonoBehaviour>().ToList())
            {
                if (!lBehaviour.awoken && pObject)
                {
                    Awake(lBehaviour);
                }
            }
        }

        internal static void Awake(MonoBehaviour pBehaviour)
        {
            pBehaviour.awoken = true;
            behaviours.Add(pBehaviour);
            // Awake is sent without the OnEnable that Unity sends right after it.
            Send(pBehaviour, "Awake");
        }

        // Calls a message found by name on the class or its bases, whatever its access.
        internal static void Send(MonoBehaviour pBehaviour, string pMessage)
        {
            Type lType = pBehaviour.GetType();
            if (!_messages.TryGetValue((lType, pMessage), out MethodInfo lMethod))
            {
                for (Type lBase = lType; lMethod == null && lBase != typeof(MonoBehaviour); lBase = lBase.BaseType)
                {
                    lMethod = lBase.GetMethod(pMessage, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                }
                _messages[(lType, pMessage)] = lMethod;
            }
            if (lMethod != null)
            {
                // A Start or other message written as an IEnumerator is only called here, so its
                // body never runs; Unity runs such a Start as a coroutine.
                Run(() => lMethod.Invoke(pBehaviour, null) != null);
            }
        }

        // As in Unity, an exception is logged and the frame goes on.
        internal static bool Run(Func<bool> pAction)
        {
            try
            {
                return pAction();
            }
            catch (Exception lException)
            {
                Debug.LogError((lException as TargetInvocationException)?.InnerException ?? lException);
                return false;
            }
        }
    }

    public sealed class Coroutine
    {
        internal readonly MonoBehaviour owner;
        private readonly IEnumerator _routine;
        private float _wait;

        internal Coroutine(MonoBehaviour pOwner, IEnumerator pRoutine)
        {
            owner = pOwner;
            _routine = pRoutine;
        }

        // Runs to the next yield that waits; false once the routine has ended.
        internal bool Next()
        {
            while (_routine.MoveNext())
            {
                if (_routine.Current is WaitForSeconds lWait)
                {
                    _wait = lWait.seconds;
                    return true;
                }
                // Anything else yielded, null, a nested IEnumerator or a Coroutine among them,
                // waits just one frame, whereas Unity runs a nested routine, or waits for a
                // yielded Coroutine, to its end.
                if (!(_routine.Current is CustomYieldInstruction lInstruction) || lInstruction.keepWaiting)
                {
                    return true;
                }
            }
            return false;
        }

        internal bool Step()
        {
            if (_routine.Current is WaitForSeconds)
            {
                _wait -= Time.deltaTime;
                if (_wait > 0.0001f)
                {
                    return true;
                }
            }
            else if (_routine.Current is CustomYieldInstruction lInstruction && lInstruction.keepWaiting)
            {
                return true;
            }
            return Next();
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float pSeconds) { seconds = pSeconds; }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    /// <summary>
    /// Escape is the only key in this stub; Unity's KeyCode names every key.
    /// </summary>
    public enum KeyCode { Escape }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode pKey) => Host.keys.Contains(pKey);
    }
}
