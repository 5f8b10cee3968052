// Stand-in for UnityEngine.MonoBehaviour (no Unity on .NET): coroutines and Invoke by method name,
// run by EngineLoop's frame call.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = GameObject.FindMessageMethod(GetType(), methodName, value);
            if (m == null) return null;
            return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
        }

        public void StopCoroutine(Coroutine routine) { EngineLoop.StopCoroutine(this, routine); }

        public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutine(this, routine); }

        /// <summary>
        /// When the timer is due, a name that matches no method is skipped here without a message,
        /// while Unity logs an error for it.
        /// </summary>
        public void Invoke(string methodName, float time) { EngineLoop.Invoke(this, methodName, time, -1f); }

        public void CancelInvoke() { EngineLoop.CancelInvoke(this, null); }

        public void CancelInvoke(string methodName) { EngineLoop.CancelInvoke(this, methodName); }
    }
}
