using UnityEngine.Events;

// String UnityEvent class
public class StringUnityEvent : UnityEvent<string> {
}
