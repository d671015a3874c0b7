// A stand-in for the Unity engine, written for this project: the UI image, the event and the input
// value from Unity's modules, with the members that the scripts and the start call.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>Nothing is drawn here; the scripts only read and set its colour.</summary>
    public class Image : Component
    {
        public Color color;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction listener in listeners) listener();
        }
    }
}

namespace UnityEngine.InputSystem
{
    /// <summary>The value of one action, as the device sent it.</summary>
    public class InputValue
    {
        readonly object value;

        public InputValue(object value) { this.value = value; }

        public TValue Get<TValue>() where TValue : struct => (TValue)value;
    }
}
