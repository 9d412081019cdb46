/*
 * When enabled, moves this object onto the highlight target that the new-user-experience service
 * returns for highlightTag, plus offsets. With yOnly set, only the y coordinate follows the target
 * and x and z stay put. A null target leaves the position unchanged.
 */
using UnityEngine;
using TorneVik.Common;

public class AlignWithHighlightedObject : MonoBehaviour
{
    public Vector3 offsets;

    public bool yOnly;

    public string highlightTag = string.Empty;

    private void OnEnable()
    {
        RectTransform rectTransform = CommonServiceFactory.GetService<NewUserExperienceManager>().GetHighlightTargetTransform(highlightTag);
        if (rectTransform != null)
        {
            if (yOnly)
            {
                this.transform.position = new Vector3(this.transform.position.x, rectTransform.transform.position.y + offsets.y, this.transform.position.z);
            }
            else
            {
                this.transform.position = rectTransform.transform.position + offsets;
            }
        }
    }
}
