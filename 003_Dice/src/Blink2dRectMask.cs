/*
 * Empty component; its only effect is requiring a RectMask2D on the object.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectMask2D))]
public class Blink2dRectMask : MonoBehaviour {
}
