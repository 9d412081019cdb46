/*
 * Base locator; returns its own transform unless a subclass overrides Grab.
 */
using UnityEngine;

public class GrabTransform : MonoBehaviour
{
    public virtual Transform Grab()
    {
        return transform;
    }
}
