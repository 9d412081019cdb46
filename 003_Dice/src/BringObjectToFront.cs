/*
 * While this object is enabled, the highlight target's Canvas is drawn at sorting order topLayer,
 * and the old order is put back after the object is disabled. OnEnable records the canvas, its
 * transform and its previous order in fields. OnDisable hands the restore to a coroutine on the
 * new-user-experience service, and that coroutine waits until the end of the frame before undoing
 * the change and clearing the fields.
 */
using System.Collections;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Client.Services;

public class BringObjectToFront : MonoBehaviour
{
    private Transform movedObject;
    private Canvas movedCanvas;
    private int previousLayer;

    public string highlightTag = string.Empty;
    public int topLayer = 7;


    private void OnEnable()
    {
        RectTransform rectTransform = CommonServiceFactory.GetService<NewUserExperienceManager>().GetHighlightTargetTransform(highlightTag);
        if (rectTransform != null)
        {
            Canvas c = rectTransform.GetComponent<Canvas>();
            // Targets without a Canvas are left alone, and nothing is recorded for OnDisable to
            // undo.
            if (c != null)
            {
                movedCanvas = c;
                movedObject = rectTransform;
                previousLayer = c.sortingOrder;
                c.sortingOrder = topLayer;
            }
        }
    }

    private void OnDisable()
    {
        // When the service no longer exists, the restore is skipped and the raised sorting order
        // stays in place.
        if (CommonServiceFactory.ServiceExists<NewUserExperienceManager>())
        {
            CommonServiceFactory.GetService<NewUserExperienceManager>().StartCoroutine(WaitToCheckStatus());
        }

    }

    private IEnumerator WaitToCheckStatus()
    {
        yield return new WaitForEndOfFrame();
        if (movedObject != null)
        {
            if (movedCanvas != null)
            {
                movedCanvas.sortingOrder = previousLayer;
            }
            else
            {
                // Reached when the recorded canvas has been destroyed but its transform still
                // exists; the whole target object is then destroyed.
                GameObject.Destroy(movedObject.gameObject);
            }
            movedObject = null;
            movedCanvas = null;
        }
    }
}
