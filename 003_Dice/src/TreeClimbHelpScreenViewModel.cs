/*
 * Backs the tree climb help popup. OnLoaded registers it as a service, and HidePopup pops the root
 * view stack only when this popup is on top. The page buttons step the sticky scroll rect.
 */
using UnityEngine;
using System.Xml.Serialization;
using RentaFen;
using TorneVik.Common;

public class TreeClimbHelpScreenViewModel : ViewModel {
    // Fields
    [SerializeField] StickyScrollRect _scrollRect;
    
		
    // Called by the binder when the view is loaded.
    void OnLoaded(){
        CommonServiceFactory.Register (this);
    }
    
    public void HidePopup(){
        if (CommonServiceFactory.GetService<RootViewStack>().Current == this){
            CommonServiceFactory.GetService<RootViewStack>().Pop(null);
        }
    }

    public void NextPage()
    {
        _scrollRect.GotoNextStickyElement();
    }

    public void PreviousPage()
    {
        _scrollRect.GotoPreviousStickyElement();
    }
}
