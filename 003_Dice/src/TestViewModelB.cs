/*
 * Test view model that counts transitions in and out and calls to DoSomefink2, and exposes a fixed
 * label beside the text _label actually shows.
 */
using UnityEngine;
using TMPro;
using RentaFen;

public class TestViewModelB : ViewModel
{
    public string Label2
    {
        get
        {
            return "TestViewModelB Label 2";
        }
    }

    /// <summary>
    /// Assigned in the inspector; ActualViewValueLabel2 reads its text directly.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI _label;

    public string ActualViewValueLabel2
    {
        get
        {
            return _label.text;
        }
    }

    public void DoSomefink2()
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
