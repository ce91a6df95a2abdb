// Stand-in for UnityEngine.Events: UnityEvent with listeners added by code and calls bound in a layout
// (as a Unity scene binds them in its inspector); bound calls survive Instantiate, added listeners don't.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal sealed class PersistentCall
        {
            public Object target;
            public MethodInfo method;
            public object[] args;
        }

        internal List<PersistentCall> persistent = new List<PersistentCall>();

        internal void AddPersistent(Object target, MethodInfo method, object[] args)
        {
            persistent.Add(new PersistentCall { target = target, method = method, args = args });
        }

        internal UnityEventBase CloneWith(Dictionary<Object, Object> map)
        {
            UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (PersistentCall call in persistent)
            {
                Object target;
                if (!map.TryGetValue(call.target, out target)) target = call.target;
                copy.AddPersistent(target, call.method, call.args);
            }
            return copy;
        }

        protected void InvokePersistent(object dynamicArg)
        {
            foreach (PersistentCall call in persistent.ToList())
            {
                if (call.target == null) continue;
                object[] args = call.args ?? (call.method.GetParameters().Length == 1 ? new object[] { dynamicArg } : null);
                try
                {
                    call.method.Invoke(call.target, args);
                }
                catch (TargetInvocationException ex)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { calls.Add(call); }

        /// <summary>
        /// Unlike Unity's UnityEvent, this stub has no RemoveListener for a single call, so a
        /// listener added by code can only be dropped by clearing them all.
        /// </summary>
        public void RemoveAllListeners() { calls.Clear(); }

        public void Invoke()
        {
            InvokePersistent(null);
            foreach (UnityAction call in calls.ToList()) call();
        }
    }

    /// <summary>
    /// Unlike Unity's, this UnityEvent&lt;T0&gt; has no RemoveListener or RemoveAllListeners, so
    /// listeners added by code stay on the event.
    /// </summary>
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (UnityAction<T0> call in calls.ToList()) call(arg0);
        }
    }
}
