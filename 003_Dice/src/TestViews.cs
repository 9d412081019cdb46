/*
 * Views variant that returns an inspector-assigned view model as MainMenu.
 */
using RentaFen;
using UnityEngine;

public class TestViews : Views 
{
    public TestViews()
    {
    }

    [SerializeField] ViewModel _testMainMenu;

    public override ViewModel MainMenu 
    {
        get {return _testMainMenu;}
    }
}
