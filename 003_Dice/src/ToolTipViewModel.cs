/*
 * A single shared tooltip whose state and position are set by invite cells. It registers itself
 * with CommonServiceFactory in Awake and remembers its starting position in Start. It then moves
 * between that spot and a point below a target cell.
 */
using UnityEngine;
using RentaFen;
using TorneVik.Common;
using Dice.Client.Modules.Localization;

public class ToolTipViewModel : ViewModel
{
    #region ViewModel Properties and Notifications

    private Vector3 _originalPosition;
    private Vector3 _currentPosition;
    private int _currentState;
    public int CurrentState
    {
        get
        {
            return _currentState;
        }
        set
        {
            // Every set raises CurrentState, even when the value is unchanged, so bindings refresh
            // the tooltip content.
            _currentState = value;
            RaisePropertyChanged("CurrentState", CurrentState);
        }
    }

    #endregion

    #region Public Methods

    public ToolTipViewModel()
    {
    }

    /// <summary>
    /// Copies the target's world position and lowers y by half the target's rect height. For
    /// example, a target at y 300 with height 80 puts the tooltip at y 260.
    /// </summary>
    public void SetPosition(RectTransform transform)
    {
        _currentPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        _currentPosition.y -= (transform.rect.height / 2);
        gameObject.transform.position = _currentPosition;
    }

    public void ResetPosition()
    {
        gameObject.transform.position = _originalPosition;
    }   
    
    private void Awake()
    {
        CommonServiceFactory.Register<ToolTipViewModel>(this);
    }

    protected override void Start()
    {
        base.Start();
        _originalPosition = gameObject.transform.position;
        _currentPosition = gameObject.transform.position;
        _currentState = 0;
    }

    #endregion
}
