// Stand-in for the Unity engine: only what the plugin calls, and a keyboard the host presses.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum KeyCode { None, F8 }

    public class MonoBehaviour
    {
        // Calls the component's method of that name, as the engine calls Awake and Update.
        public void SendMessage(string methodName) =>
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public static class Input
    {
        // The keys the host pressed for the current frame.
        public static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => Down.Contains(key);
    }
}
