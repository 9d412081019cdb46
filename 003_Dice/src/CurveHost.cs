using UnityEngine;

/// <summary>
/// Container that holds an animation curve so it can be packaged with other objects.
/// </summary>
public class CurveHost : MonoBehaviour 
{
	/// <summary>
	/// Holds the curve so it can be packaged with other objects.
	/// </summary>
	public AnimationCurve curve;
}
