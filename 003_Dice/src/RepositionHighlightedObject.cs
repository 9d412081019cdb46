/*
 * Moves a registered highlight target under this object while it is enabled, then puts the target
 * back under its old parent once this object is disabled.
 */
using UnityEngine;
using System.Collections;
using TorneVik.Common;

public class RepositionHighlightedObject : MonoBehaviour {
    public string highlightTag = string.Empty;
    
    Transform previousParent;
    Vector3 previousLocalPosition;
    Transform previouslyMovedObject;

	void OnEnable ()
    {
        var targetRect = CommonServiceFactory.GetService<NewUserExperienceManager>().GetHighlightTargetTransform(highlightTag);
        if (targetRect != null)
        {
	        previousParent = targetRect.transform.parent;
	        previousLocalPosition = targetRect.localPosition;
	        // Reparents while keeping world position, so the target stays where it was on screen
	        // but now sits in this object's hierarchy.
	        targetRect.transform.SetParent(transform, true);
	        previouslyMovedObject = targetRect;
        }
    }
    
    void OnDisable()
    {
        // The restore coroutine is started on the manager, because a disabled object cannot run
        // its own coroutines.
        if (CommonServiceFactory.ServiceExists<NewUserExperienceManager>())
            CommonServiceFactory.GetService<NewUserExperienceManager>().StartCoroutine(WaitToCheckStatus());
    }
    
    IEnumerator WaitToCheckStatus()
    {
        yield return new WaitForEndOfFrame();
        if (previouslyMovedObject != null)
        {
            // If the original parent has since been destroyed, the moved target is destroyed
            // rather than left under this object.
            if (previousParent != null)
            {
                previouslyMovedObject.transform.SetParent(previousParent, false);
                previouslyMovedObject.localPosition = previousLocalPosition;
            }
            else
            {
                Destroy(previouslyMovedObject.gameObject);
            }
            
            previousParent = null;
            previousLocalPosition = Vector3.zero;
            previouslyMovedObject = null;
        }
    }
}
