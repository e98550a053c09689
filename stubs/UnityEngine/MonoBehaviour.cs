// Stand-in for Unity's MonoBehaviour: the base of the game's scripts; Start, Update and OnDestroy are called by Host.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool Started;

        public void StartCoroutine(string methodName)
        {
            // A name with no such method throws at Invoke here, where Unity only logs an error.
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            Host.StartRoutine(this, (IEnumerator)method.Invoke(this, null));
        }
    }
}
