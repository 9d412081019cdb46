/*
 * Restarts a coroutine tracked through a field the caller owns. Any routine already running is
 * stopped and the field is cleared. The new routine then starts only if the object is active in
 * the hierarchy; the second overload also requires the predicate to return true. When nothing
 * starts, the field is left null, so the caller can test it to see whether a routine is running.
 */
using System.Collections;
using UnityEngine;

namespace Dice.Client
{
    public static class MonoBehaviourExtensions
    {
        public static void StartOrRestartCoroutine(this MonoBehaviour behavior, ref Coroutine existingCoroutine, IEnumerator routine)
        {
            if (existingCoroutine != null)
            {
                behavior.StopCoroutine(existingCoroutine);
                existingCoroutine = null;
            }

            if (behavior.gameObject.activeInHierarchy)
            {
                existingCoroutine = behavior.StartCoroutine(routine);
            }
        }

        public static void StartOrRestartCoroutine(this MonoBehaviour behavior, ref Coroutine existingCoroutine, IEnumerator routine, System.Func<bool> predicate)
        {
            if (existingCoroutine != null)
            {
                behavior.StopCoroutine(existingCoroutine);
                existingCoroutine = null;
            }

            if (behavior.gameObject.activeInHierarchy && predicate())
            {
                existingCoroutine = behavior.StartCoroutine(routine);
            }
        }
    }
}
