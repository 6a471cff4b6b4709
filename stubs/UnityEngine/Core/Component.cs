// Unity engine stand-in: components, behaviours and scripts (MonoBehaviour) with coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject Owner;

        public GameObject gameObject
        {
            get { return Owner; }
        }

        public Transform transform
        {
            get { return Owner == null ? null : Owner.transform; }
        }

        public override string name
        {
            get { return Owner == null ? null : Owner.name; }
            set { if (Owner != null) Owner.name = value; }
        }

        public string tag
        {
            get { return Owner.tag; }
            set { Owner.tag = value; }
        }

        /// <summary>
        /// Plain string comparison here; Unity logs an error when the tag is not defined in its tag
        /// list.
        /// </summary>
        public bool CompareTag(string value)
        {
            return Owner.CompareTag(value);
        }

        public T GetComponent<T>()
        {
            return Owner.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return Owner.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return Owner.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return Owner.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Owner.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return Owner.GetComponentInParent<T>();
        }

        /// <summary>Called by the engine when the component joins a live object (not a prefab asset).</summary>
        internal virtual void OnEngineAttach()
        {
        }

        /// <summary>Called by the engine when the component is destroyed.</summary>
        internal virtual void OnEngineDetach()
        {
        }
    }

    public class Behaviour : Component
    {
        internal bool Enabled = true;

        public bool enabled
        {
            get { return Enabled; }
            set
            {
                if (Enabled == value) return;
                Enabled = value;
                if (Owner != null && Owner.activeInHierarchy) Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return Enabled && Owner != null && Owner.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool Awoken;
        [NonSerialized] internal bool Started;
        [NonSerialized] internal bool EnableCalled;
        [NonSerialized] internal readonly List<Coroutine> Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var co = new Coroutine(this, routine, null);
            if (!Owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                co.Finished = true;
                return co;
            }
            Coroutines.Add(co);
            co.Resume();
            return co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { null }));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var co in Coroutines.ToArray())
            {
                if (co.Root == routine) co.Stop();
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var co in Coroutines.ToArray())
            {
                if (co.MethodName == methodName) co.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (var co in Coroutines.ToArray()) co.Stop();
        }

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Engine.CancelInvoke(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.CancelInvoke(this, methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return Engine.IsInvoking(this, methodName);
        }

        /// <summary>Calls a message method (Awake, Update, OnTriggerEnter ...) if this script declares one.</summary>
        internal bool Call(string method, object arg = null)
        {
            var m = Engine.FindMessage(GetType(), method);
            if (m == null) return false;
            try
            {
                var result = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg });
                var routine = result as IEnumerator;
                // Any message returning IEnumerator becomes a coroutine here; Unity allows this
                // for messages such as Start but reports an error for Awake or Update.
                if (routine != null && Owner.activeInHierarchy) StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return true;
        }
    }
}
