// Stand-in for the Unity engine's player loop: the host calls Tick once a frame. Not part of the
// engine's API; it is what the host program and the tests drive the scripts with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // The objects now in the scene.
        public static IReadOnlyList<GameObject> Objects => scene;

        // Set by Application.Quit(); the host ends its frame loop.
        public static bool QuitRequested { get; internal set; }

        // One frame: time moves on by deltaSeconds, then Start/Update, coroutines and OnGUI.
        public static void Tick(float deltaSeconds)
        {
            Time.time += deltaSeconds;
            Time.frameCount++;
            Input.BeginFrame();

            foreach (Behaviour b in Running())
            {
                if (b is MonoBehaviour mb && !mb.started)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
                if (IsRunning(b))
                    Send(b, "Update");
            }

            foreach (Coroutine co in coroutines.ToList())
            {
                if (!co.done && co.Ready)
                    co.Step();
            }
            coroutines.RemoveAll(co => co.done);

            foreach (Behaviour b in Running())
                Send(b, "OnGUI");
        }

        // The enabled behaviours of the active objects.
        internal static List<Behaviour> Running()
        {
            return scene.SelectMany(g => g.components.OfType<Behaviour>()).Where(IsRunning).ToList();
        }

        static bool IsRunning(Behaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        // Calls the script's message method of that name, if it has one, as the engine does.
        internal static void Send(Component target, string message)
        {
            Type type = target.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo method))
            {
                method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, Type.EmptyTypes, null);
                methods[(type, message)] = method;
            }
            if (method == null)
                return;
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        internal static void StopCoroutines(GameObject owner)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner.gameObject == owner))
                co.done = true;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        int stepFrame;
        float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        // Resumes on a later frame: null at once, WaitForSeconds once the time has come, a
        // Coroutine once it has ended.
        internal bool Ready
        {
            get
            {
                if (Time.frameCount <= stepFrame)
                    return false;
                switch (routine.Current)
                {
                    case WaitForSeconds _:
                        return Time.time >= resumeTime;
                    case Coroutine other:
                        return other.done;
                    default:
                        return true;
                }
            }
        }

        // Runs the routine to its next yield.
        internal void Step()
        {
            stepFrame = Time.frameCount;
            try
            {
                if (!routine.MoveNext())
                    done = true;
                else if (routine.Current is WaitForSeconds wait)
                    resumeTime = Time.time + wait.seconds;
            }
            catch (Exception e)
            {
                done = true;
                Debug.LogError(e.ToString());
            }
        }
    }
}
