/*
 * Copies the master graphic's color onto this object's Graphic in every LateUpdate, so it follows
 * color changes made earlier in the same frame.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Graphic))]
public class DrivenColor : MonoBehaviour
{
    [SerializeField]
    private Graphic _masterGraphic;

    private Graphic _targetGraphic;

    private void Start()
    {
        _targetGraphic = GetComponent<Graphic>();
    }

    private void LateUpdate()
    {
        _targetGraphic.color = _masterGraphic.color;
    }
}
