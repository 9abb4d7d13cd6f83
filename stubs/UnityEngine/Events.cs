// Stand-in for UnityEngine.Events: UnityAction and UnityEvent (listeners added in code, called in
// the order they were added; an instantiated copy calls the copied objects).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void RemoveAllListeners() { listeners.Clear(); }

        /// <summary>A copy for an instantiated object: listeners on copied objects call the copies.</summary>
        internal UnityEvent Rebound(Func<object, object> remap)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType());
            foreach (var call in listeners)
            {
                var target = remap(call.Target);
                copy.listeners.Add(target == call.Target ? call : (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), target, call.Method));
            }
            return copy;
        }

        public void Invoke()
        {
            foreach (var call in listeners.ToArray())
                call();
        }
    }
}
