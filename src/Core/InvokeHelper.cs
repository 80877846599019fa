using System;
using System.Collections;
using UnityEngine;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// Runs an action after a delay on the engine loop, as a coroutine of a hidden scene object.
    /// The returned handle cancels it. Pending calls end with the scene.
    /// </summary>
    public static class InvokeHelper
    {
        private class InvokeRunner : MonoBehaviour
        {
        }

        /// <summary>
        /// Waits frame by frame until its time has come, then runs its action once.
        /// </summary>
        private class DelayedCall : IEnumerator
        {
            public Action Action;
            public float DueTime;
            public bool Cancelled;

            public object Current
            {
                get { return null; }
            }

            public bool MoveNext()
            {
                if (Cancelled)
                {
                    return false;
                }
                if (Time.time < DueTime)
                {
                    return true;
                }
                Cancelled = true;
                Action();
                return false;
            }

            public void Reset()
            {
                throw new NotSupportedException();
            }
        }

        private static InvokeRunner runner;

        public static IEnumerator Invoke(Action action, float delay)
        {
            if (runner == null)
            {
                runner = new GameObject("InvokeHelper").AddComponent<InvokeRunner>();
            }
            DelayedCall call = new DelayedCall { Action = action, DueTime = Time.time + delay };
            runner.StartCoroutine(call);
            return call;
        }

        public static IEnumerator Invoke<T>(Action<T> action, T argument, float delay)
        {
            return Invoke(() => action(argument), delay);
        }

        public static void CancelInvoke(IEnumerator handle)
        {
            DelayedCall call = handle as DelayedCall;
            if (call != null)
            {
                call.Cancelled = true;
            }
        }
    }
}
