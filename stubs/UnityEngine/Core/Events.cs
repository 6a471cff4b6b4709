// Unity engine stand-in: UnityEvent with runtime listeners and the persistent calls a scene file sets up.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        private sealed class PersistentCall
        {
            public Object Target;
            public string Method;
            public object Argument;
        }

        private List<PersistentCall> _persistent = new List<PersistentCall>();

        internal void AddPersistent(object target, string method, object argument)
        {
            _persistent.Add(new PersistentCall { Target = (Object)target, Method = method, Argument = argument });
        }

        internal UnityEventBase CopyPersistent(Func<Object, Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            copy._persistent = _persistent.Select(p => new PersistentCall { Target = map(p.Target), Method = p.Method, Argument = p.Argument is Object ? map((Object)p.Argument) : p.Argument }).ToList();
            return copy;
        }

        /// <summary>Runs the calls set up in the data: the named method on the first component of the target that has it.</summary>
        protected void InvokePersistent(object dynamicArgument)
        {
            foreach (var call in _persistent.ToList())
            {
                // Calls whose target is not a GameObject are skipped, and a GameObject target runs
                // the method on its first component that declares it; Unity invokes the method on
                // the stored target object itself, usually a component.
                var go = call.Target as GameObject;
                if (go == null) continue;
                foreach (var c in go.AllComponents.ToList())
                {
                    var m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == call.Method && x.GetParameters().Length <= 1);
                    if (m == null) continue;
                    var ps = m.GetParameters();
                    object arg = null;
                    if (ps.Length == 1) arg = call.Argument != null ? System.Convert.ChangeType(call.Argument, ps[0].ParameterType) : dynamicArgument;
                    m.Invoke(c, ps.Length == 0 ? null : new[] { arg });
                    break;
                }
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            _listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void Invoke()
        {
            InvokePersistent(null);
            foreach (var l in _listeners.ToList()) l();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            _listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            _listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (var l in _listeners.ToList()) l(arg0);
        }
    }
}
