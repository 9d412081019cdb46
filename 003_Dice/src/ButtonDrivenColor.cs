/*
 * Tints a set of graphics with the sibling Button's pressed color while the pointer is held down,
 * and puts back their own colors on release or when the pointer leaves. Start records the pressed
 * color and each graphic's starting color once, so a color set on these graphics by other code
 * after Start is replaced by the recorded one at the next restore.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using System.Collections.Generic;

[RequireComponent(typeof(Button))]
public class ButtonDrivenColor : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    [SerializeField]
    private Graphic[] _targetGraphics;

    /// <summary>
    /// Keyed by graphic; filled once in Start and read back by RestoreColors.
    /// </summary>
    private Dictionary<Graphic, Color> _origColors = new Dictionary<Graphic, Color>();

    private Color _downColor;

    private void Start()
    {
        // Read only once here, so later edits to the Button's color block are not picked up.
        _downColor = GetComponent<Button>().colors.pressedColor;
        if (_targetGraphics != null)
        {
            for(int i = 0; i < _targetGraphics.Length; i++)
            {
                _origColors[_targetGraphics[i]] = _targetGraphics[i].color;    
            }
        }
    }

    #region IPointerExitHandler

    public void OnPointerExit(PointerEventData evd)
    {
        RestoreColors();
    }

    #endregion IPointerExitHandler

    #region IPointerDownHandler

    public void OnPointerDown(PointerEventData evd)
    {
        DriveColors();
    }

    #endregion

    #region IPointerUpHandler

    public void OnPointerUp(PointerEventData evd)
    {
        RestoreColors();
    }

    #endregion
    

    #region Helpers

    private void DriveColors()
    {
        for(int i = 0; i < _targetGraphics.Length; i++)
        {
            _targetGraphics[i].color = _downColor;    
        }
    }

    private void RestoreColors()
    {
        for(int i = 0; i < _targetGraphics.Length; i++)
        {
            Graphic target = _targetGraphics[i];
            target.color = _origColors[target];
        }
    }

    #endregion Helpers
}
