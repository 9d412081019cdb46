/*
 * Deactivates its GameObject _disableAfterSeconds after each enable; every enable starts a new
 * timer.
 */
using UnityEngine;
using System.Collections;

public class DisableAfter : MonoBehaviour {
    [SerializeField] float _disableAfterSeconds;

    void OnEnable() {
        StartCoroutine(DisableDeferred());
	}

    IEnumerator DisableDeferred() {
        yield return new WaitForSeconds(_disableAfterSeconds);
        gameObject.SetActive(false);
    }
}
