/*
 * Destroys its GameObject after _secondsToLive seconds, counted from Start.
 */
using UnityEngine;
using System.Collections;

public class DestroyLater : MonoBehaviour {
    [SerializeField] float _secondsToLive;

    IEnumerator Start() {
        yield return new WaitForSeconds(_secondsToLive);
        Object.Destroy(gameObject);
    }
}
