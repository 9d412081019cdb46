/*
 * Tracks progress through a tutorial turn's ordered steps. NextStep advances the index and runs
 * the new step's Execute when one is set. Stepping past the last step calls the finish callback
 * given to the constructor instead. Reset rewinds to step 0 without running it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class TutorialTurn
{
    private System.Action OnTurnFinished;

    private List<TutorialStep> _steps = new List<TutorialStep>();
    private int _currentStepIndex = 0;

    public TutorialTurn() { }

    public TutorialTurn(System.Action onTurnFinished)
    {
        OnTurnFinished = onTurnFinished;
    }

    public List<TutorialStep> Steps
    {
        get { return _steps; }
    }

    public TutorialStep CurrentStep
    {
        get
        {
            if (_steps.Count > _currentStepIndex)
                return _steps[_currentStepIndex];
            return null;
        }
    }
    public bool StepStarted
    {
        // True once NextStep has moved past step 0, including after the turn has ended.
        get { return _currentStepIndex != 0; }
    }

    public void AddSteps(params TutorialStep[] steps)
    {
        _steps.AddRange(steps);
    }

    public void NextStep()
    {
        _currentStepIndex++;
        // Past the end, the index stays out of range, so CurrentStep returns null until Reset.
        if (_currentStepIndex > _steps.Count - 1)
        {
            TurnFinished();
            return;
        }
        
        if (_steps[_currentStepIndex].Execute != null)
            _steps[_currentStepIndex].Execute();
    }

    public void TurnFinished()
    {
        if (OnTurnFinished != null)
            OnTurnFinished();
    }

    public void Reset()
    {
        _currentStepIndex = 0;
    }
}
