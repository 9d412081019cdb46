/*
 * Holds one serialized height setting, defaulting to 1.0, editable in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using TorneVik.Common;

namespace Dice.Client
{
    public class MinimumPhysicalPixelHeight : MonoBehaviour
    {
        [SerializeField] private float _height = 1.0f;
    }
} 
