/*
 * Plays the roll-play popup's animator states by name. When the list of possible states has a clip
 * named current + "To" + target, that clip is played and a 0.5-second transition window opens.
 * Otherwise the target state is played directly. During the window, a repeated request for the
 * same state is skipped. For example, going from "RollFull" to X plays "RollFullToX" if it is
 * listed. With no animator assigned, nothing changes, not even CurrentState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RentaFen;
using UnityEngine;

public class RollPlayAnimationViewModel : ViewModel
{
    [SerializeField]
    private Animator _rollPlayPopupAnimator;
    [SerializeField]
    private List<string> _possibleStates;

    public string CurrentState
    {
        get { return _currentState; }
    }

    private string _currentState = "RollFull";
    private bool _inTransition = false;

    public RollPlayAnimationViewModel()
    {
    }

    public void SetState(string state, bool useTransition = true)
    {
        if (_rollPlayPopupAnimator != null)
        {
            if (_possibleStates.Contains(_currentState + "To" + state) && useTransition && _currentState != state)
            {
                _rollPlayPopupAnimator.Play(_currentState + "To" + state);
                _inTransition = true;
                //if we miss a transition end, force us into next state.  
                MojoApplication.StartApplicationCoroutine(DelayForTransition());
            }
            else if(!_inTransition || _currentState != state)
            {
                _rollPlayPopupAnimator.Play(state);
            }
            // Updated whichever clip was played, so the next transition name is built from this
            // state.
            _currentState = state;
        }
    }

    private IEnumerator DelayForTransition()
    {
        yield return new WaitForSeconds(0.5f);
        _inTransition = false;
    }
}
