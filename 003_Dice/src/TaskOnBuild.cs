/*
 * Abstract MonoBehaviour base that declares an OnBuild hook and the two color methods as abstract,
 * leaving all three for subclasses to implement.
 */
using UnityEngine;

#region TaskOnbuild
//	---------------------------------------------------------
//	Helper of IColorAccessorInterface 
//	---------------------------------------------------------
public abstract class TaskOnBuild : MonoBehaviour, IColorAccessorInterface
{
    public abstract void OnBuild();
    public abstract void ForceUpdateColor();
    public abstract void ResetGraphicColor();
}
#endregion
