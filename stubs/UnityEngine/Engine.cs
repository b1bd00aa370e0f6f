// Stand-in for the Unity engine's player loop and coroutines. Engine is the stand-in's own entry:
// the host and the tests call RunFrame to run one frame and Reset to start anew.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Only Start and Update are called on behaviours, unlike Unity, which also calls Awake,
    /// OnEnable, LateUpdate, OnDisable and OnDestroy; this stub never invokes them.
    /// </summary>
    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal IEnumerator routine;
        internal bool done;
        internal int readyFrame;
        internal float resumeAt;
        internal Coroutine waitingOn;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForEndOfFrame
    {
    }

    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyed = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static int frame;

        /// <summary>Forgets every object, coroutine and input, and sets the clock back to zero.</summary>
        public static void Reset()
        {
            objects.Clear();
            destroyed.Clear();
            coroutines.Clear();
            frame = 0;
            Time.time = 0;
            Time.deltaTime = 0;
            Input.Clear();
            Camera.main = null;
            PlayerPrefs.Reload();
        }

        /// <summary>Finds a method without parameters by name at any visibility, in the type or its bases.</summary>
        internal static MethodInfo Find(Type type, string name)
        {
            string key = type.FullName + "." + name;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[key] = found;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        static void Step(Coroutine coroutine)
        {
            bool more;
            try
            {
                more = coroutine.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                coroutine.done = true;
                coroutines.Remove(coroutine);
                return;
            }
            object wait = coroutine.routine.Current;
            coroutine.readyFrame = frame + 1;
            // A yielded WaitForEndOfFrame is treated like null here and resumes on the next frame,
            // whereas Unity resumes it at the end of the current frame.
            coroutine.resumeAt = wait is WaitForSeconds seconds ? Time.time + seconds.seconds : 0;
            coroutine.waitingOn = wait as Coroutine;
        }

        static void Call(Behaviour behaviour, string name)
        {
            MethodInfo method = Find(behaviour.GetType(), name);
            if (method == null) return;
            try
            {
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static bool Runs(Behaviour behaviour)
        {
            return behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// One frame: advances the clock, calls Start once before the first Update of every active,
        /// enabled behaviour, then Update, steps the coroutines, advances playing audio, ends
        /// destroyed objects and clears the frame's input.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;

            var behaviours = new List<Behaviour>();
            foreach (GameObject go in objects.ToArray())
                foreach (Component component in go.components)
                    if (component is MonoBehaviour behaviour) behaviours.Add(behaviour);
            foreach (Behaviour behaviour in behaviours)
            {
                if (behaviour.started || !Runs(behaviour)) continue;
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (Behaviour behaviour in behaviours)
                if (behaviour.started && Runs(behaviour)) Call(behaviour, "Update");

            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutines.Contains(coroutine) || frame < coroutine.readyFrame || Time.time < coroutine.resumeAt) continue;
                if (coroutine.waitingOn != null && !coroutine.waitingOn.done) continue;
                Step(coroutine);
            }

            foreach (GameObject go in objects)
                foreach (Component component in go.components)
                    if (component is AudioSource source && source.gameObject.activeInHierarchy) source.Advance(deltaTime);

            foreach (Object obj in destroyed)
            {
                var go = obj as GameObject ?? (obj as Component)?.gameObject;
                if (go == null) continue;
                // Removing a destroyed component leaves its coroutines running, while Unity stops
                // them; destroying a Transform ends its whole GameObject here, where Unity refuses
                // and logs an error.
                if (obj is Component component && !(obj is Transform)) { go.components.Remove(component); continue; }
                End(go);
            }
            destroyed.Clear();
            Input.Clear();
        }

        static void End(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            coroutines.RemoveAll(c => c.owner.gameObject == go);
            foreach (Transform child in go.transform.children) End(child.gameObject);
        }
    }
}
