/*
 * Stores a target component and a method name. Only in play mode and only when both are set,
 * Execute calls that method by name on the target's GameObject, ignoring the call if nothing
 * receives it.
 */
using UnityEngine;

namespace I2.Loc {

    [System.Serializable]
    public class EventCallback
    {
        public MonoBehaviour Target;
        public string MethodName = string.Empty;

        public void Execute( Object Sender = null )
        {
            if (HasCallback() && Application.isPlaying)
                Target.gameObject.SendMessage(MethodName, Sender, SendMessageOptions.DontRequireReceiver);
        }
        public bool HasCallback() {
            return Target != null && !string.IsNullOrEmpty(MethodName);
        }
    }


}
