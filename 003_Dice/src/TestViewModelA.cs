/*
 * Test view model that counts transitions in and out and calls to DoSomefink1, and exposes a fixed
 * label beside the text _label actually shows.
 */
using UnityEngine;
using TMPro;
using RentaFen;

public class TestViewModelA : ViewModel
{
    public string Label1
    {
        get
        {
            return "TestViewModelA Label 1";
        }
    }

    /// <summary>
    /// Assigned in the inspector; ActualViewValueLabel1 reads its text directly.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI _label;

    public string ActualViewValueLabel1
    {
        get
        {
            return _label.text;
        }
    }

    public void DoSomefink1()
    {
        NumTimesDidSomefink++;
    }

    public override void OnWillTransitionIn()
    {
        base.OnWillTransitionIn();

        NumTransitionsIn++;
    }

    public override void OnWillTransitionOut()
    {
        base.OnWillTransitionOut();

        NumTransitionsOut++;
    }

    public int NumTransitionsIn
    {
        get;
        set;
    }

    public int NumTransitionsOut
    {
        get;
        set;
    }

    public int NumTimesDidSomefink
    {
        get;
        set;
    }
}
