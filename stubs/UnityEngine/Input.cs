// Stand-in for Unity's Input System (UnityEngine.InputSystem): actions by name that, once enabled, receive what
// the host presses, holds, releases or sets (a key, a mouse move). Own code.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        internal static List<InputAction> enabled_actions = new List<InputAction>();

        public struct CallbackContext
        {
            internal InputAction action;
            public T ReadValue<T>() where T : struct => action.ReadValue<T>();
        }

        public string name { get; }
        public event System.Action<CallbackContext> performed;
        public event System.Action<CallbackContext> canceled;
        object value;

        public InputAction(string name = null) { this.name = name; }

        public void Enable()
        {
            if (!enabled_actions.Contains(this)) enabled_actions.Add(this);
        }
        public void Disable() => enabled_actions.Remove(this);

        public T ReadValue<T>() where T : struct => value is T v ? v : default;

        //the host's hands: every enabled action of that name receives it
        public static void send(string name, object value, bool perform, bool cancel)
        {
            foreach (InputAction action in enabled_actions.ToArray())
            {
                if (action.name != name) continue;
                action.value = value;
                if (perform) Runner.safe(() => action.performed?.Invoke(new CallbackContext { action = action }));
                if (cancel) Runner.safe(() => action.canceled?.Invoke(new CallbackContext { action = action }));
            }
        }
    }
}
