// Stand-in for the install-attribution SDK's components (MATSDK.MATBinding and MATSDK.MATDelegate), which
// the platform SDK puts on its "MobileAppTracker" object. There is no attribution service here: they do
// nothing.
using UnityEngine;

namespace MATSDK
{
    public class MATBinding : MonoBehaviour
    {
    }

    public class MATDelegate : MonoBehaviour
    {
    }
}
