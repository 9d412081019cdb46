/*
 * Drives two views, each holding one TestViewModelA and one TestViewModelB wired in the inspector,
 * through a transition in, simulated button clicks and a transition to the second view. Starting a
 * transition on the A model alone is expected to pull its sibling B model into the same
 * transition. After each wait, both models' in and out counts and bound label values are checked.
 * The assertions depend on this order, since the counts add up across steps.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MultipleVmTests : MonoBehaviour
{
    //Edit the serialized fields in the inspector to affect the test if necessary
    [SerializeField]
    private TestViewModelA _testViewModelAView1;
    [SerializeField]
    private TestViewModelB _testViewModelBView1;
    [SerializeField]
    private TestViewModelA _testViewModelAView2;
    [SerializeField]
    private TestViewModelB _testViewModelBView2;

    /// <summary>
    /// These view 1 buttons are not clicked by a user; their ClickBinding components are invoked
    /// directly to stand in for clicks.
    /// </summary>
    [SerializeField]
    private Button _buttonAView1;
    [SerializeField]
    private Button _buttonBView1;

    private IEnumerator Start()
    {
        // Always delay a frame before starting so anyone watching the inspector can
        // have a chance to see the TestViewModel
        yield return null;

        _testViewModelAView1.Transition();
        IntegrationTest.Assert(_testViewModelAView1.IsTransitioning, "Viewmodel 1 should be transitioning but isn't");
        // B is never told to transition, so this checks that the models in one view move together.
        IntegrationTest.Assert(_testViewModelBView1.IsTransitioning, "Second viewmodel should be aware that it's transitioning along with the first");

        // Polls every frame until both models finish, with no timeout, so a transition that never
        // ends stalls the test.
        yield return new WaitWhile(() => _testViewModelAView1.IsTransitioning || _testViewModelBView1.IsTransitioning);
        IntegrationTest.Assert(_testViewModelAView1.NumTransitionsIn == 1, "First viewmodel should have been aware of transitioning in");
        IntegrationTest.Assert(_testViewModelBView1.NumTransitionsIn == 1, "Second viewmodel should have been aware of transitioning in");
        // Nothing has left view 1 yet, so its out counts must still be zero.
        IntegrationTest.Assert(_testViewModelAView1.NumTransitionsOut == 0);
        IntegrationTest.Assert(_testViewModelBView1.NumTransitionsOut == 0);

        IntegrationTest.Assert(_testViewModelAView1.ActualViewValueLabel1 == "TestViewModelA Label 1", "First viewmodel should have successfully bound values");
        IntegrationTest.Assert(_testViewModelBView1.ActualViewValueLabel2 == "TestViewModelB Label 2", "Second viewmodel should have successfully bound values");

        //Press the Buttons (by simulating the clicks)
        _buttonAView1.GetComponent<RentaFen.ClickBinding>().OnPointerClick(null);
        // Clicking A's button should raise A's counter to 1 while B stays at 0. The next click
        // then brings B to 1 and leaves A at 1, showing that each binding reaches only its own
        // model.
        IntegrationTest.Assert(_testViewModelAView1.NumTimesDidSomefink == 1, "Viewmodel should have had its command handled");
        IntegrationTest.Assert(_testViewModelBView1.NumTimesDidSomefink == 0, "Second viewmodel should not have had its command handled");
        _buttonBView1.GetComponent<RentaFen.ClickBinding>().OnPointerClick(null);
        IntegrationTest.Assert(_testViewModelAView1.NumTimesDidSomefink == 1, "Viewmodel should have had its command handled only once");
        IntegrationTest.Assert(_testViewModelBView1.NumTimesDidSomefink == 1, "Second viewmodel should have had its command handled");

        //Wait a bit to let the player see the view, then transition to the second view
        yield return new WaitForSeconds(2.0f);

        // The transition starts from view 1's A model, and the view 2 models are then expected to
        // be transitioning in.
        _testViewModelAView1.TransitionTo(_testViewModelAView2);
        IntegrationTest.Assert(_testViewModelAView2.IsTransitioning, "Viewmodel 1 in destination view should be transitioning but isn't");
        IntegrationTest.Assert(_testViewModelBView2.IsTransitioning, "Second viewmodel in destination view should be aware that it's transitioning along with the first");

        yield return new WaitWhile(() => _testViewModelAView2.IsTransitioning || _testViewModelBView2.IsTransitioning);
        // Transition-in counts are read from the view 2 models, which should each count one
        // transition in.
        IntegrationTest.Assert(_testViewModelAView2.NumTransitionsIn == 1, "First viewmodel in destination view should have been aware of transitioning in");
        IntegrationTest.Assert(_testViewModelBView2.NumTransitionsIn == 1, "Second viewmodel in destination view should have been aware of transitioning in");
        // Each view 1 model now counts one transition out, matching its one transition in.
        IntegrationTest.Assert(_testViewModelAView1.NumTransitionsOut == 1, "First viewmodel in source view should know it has transitioned out");
        IntegrationTest.Assert(_testViewModelBView1.NumTransitionsOut == 1, "Second viewmodel in source view should know it has transitioned out");

        IntegrationTest.Assert(_testViewModelAView2.ActualViewValueLabel1 == "TestViewModelA Label 1", "First viewmodel in destination view should have successfully bound values");
        IntegrationTest.Assert(_testViewModelBView2.ActualViewValueLabel2 == "TestViewModelB Label 2", "Second viewmodel in destination view should have successfully bound values");

        IntegrationTest.Pass();
    }
}
