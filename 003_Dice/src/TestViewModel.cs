/*
 * Records whether OnWillTransitionIn ran, without calling the base implementation.
 */
using RentaFen;

public class TestViewModel : ViewModel
{
    [System.NonSerialized]
    public bool onWillTransitionInRan = false;

    public override void OnWillTransitionIn()
    {
        onWillTransitionInRan = true;
    }
}
