// Part of the Unity engine stand-in: UnityEngine.Events (UnityEvent with runtime and persistent listeners).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // A listener wired as a scene file would hold it: it follows Instantiate (target and argument pointing into
    // the copied hierarchy go to the copies) and RemoveAllListeners leaves it.
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object argument;

        internal void Invoke(object[] eventArgs)
        {
            if (target == null) return;
            var candidates = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(m => m.Name == methodName).ToArray();
            object[] args = argument != null ? new[] { argument } : eventArgs;
            // The overload is picked by the runtime types of the arguments, with a parameterless
            // method as the fallback; Unity instead chooses it from the listener mode and argument
            // type recorded in the persistent call.
            MethodInfo method = candidates.FirstOrDefault(m => Fits(m, args)) ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (method == null) throw new MissingMethodException(target.GetType().Name, methodName);
            try { method.Invoke(target, method.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        static bool Fits(MethodInfo m, object[] args)
        {
            var ps = m.GetParameters();
            return ps.Length == args.Length && ps.Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(b => b);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] List<Delegate> m_Calls;
        List<Delegate> Calls => m_Calls ??= new List<Delegate>();

        public int GetPersistentEventCount() => m_PersistentCalls.Count;
        public Object GetPersistentTarget(int index) => m_PersistentCalls[index].target;
        public string GetPersistentMethodName(int index) => m_PersistentCalls[index].methodName;
        public void RemoveAllListeners() => Calls.Clear();

        // Host API: wires target.methodName (public; called with argument, or else with the event's own argument).
        public void AddPersistentListener(Object target, string methodName, object argument = null)
            => m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });

        protected void AddCall(Delegate call) => Calls.Add(call);
        protected void RemoveCall(Delegate call) => Calls.RemoveAll(c => c.Equals(call));

        protected void InvokeAll(object[] args, Action<Delegate> runtime)
        {
            foreach (var p in m_PersistentCalls.ToArray()) p.Invoke(args);
            foreach (var d in Calls.ToArray()) runtime(d);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() => InvokeAll(new object[0], d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 }, d => ((UnityAction<T0>)d)(arg0));
    }
}
