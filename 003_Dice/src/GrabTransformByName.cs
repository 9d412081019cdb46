/*
 * Searches for an active GameObject by name on each call and returns its transform, or null when
 * nothing matches.
 */
using UnityEngine;

public class GrabTransformByName : GrabTransform
{
    [SerializeField]
    private string _transformName;

    public override Transform Grab()
    {
        GameObject retVal = GameObject.Find(_transformName);
        if (retVal != null)
        {
            return retVal.transform;
        }
        return null;
    }
}
