/*
 * Holds which root menu screen is active for binding, starting at MainLobby, with one Open method
 * per screen that switches to it. Each change is stored and announced through RaisePropertyChanged
 * under the ActivePage name.
 */
using UnityEngine;
using RentaFen;

/// <summary>
/// This is the Root View Model for the entire application. It switches between the root
/// Menu Screens
/// </summary>
public class ApplicationRootViewModel : ViewModel
{
	public enum RootScreens
	{
        MainLobby,
		Goals,
        Arenas,
        Buddies,
        Store
    };

    /// <summary>
    /// Start writes this field directly, bypassing the setter, and raises the change itself.
    /// </summary>
    private RootScreens _activePage;

    public RootScreens ActivePage
    {
        get { return _activePage; }

        set
        {
            // The setter raises the notification on every assignment, even when the value is
            // unchanged.
            _activePage = value;
            RaisePropertyChanged("ActivePage", ActivePage);
        }
    }

    protected override void Start()
    {
        base.Start();
		_activePage = RootScreens.MainLobby;
        RaisePropertyChanged("ActivePage", ActivePage);
    }

    public void OpenGoals()
    {
        ActivePage = RootScreens.Goals;
        RaisePropertyChanged("ActivePage", ActivePage);
    }

    public void OpenArenas()
    {
        ActivePage = RootScreens.Arenas;
        RaisePropertyChanged("ActivePage", ActivePage);
    }

    public void OpenMainLobby()
    {
        ActivePage = RootScreens.MainLobby;
        RaisePropertyChanged("ActivePage", ActivePage);
    }

    public void OpenBuddies()
    {
        ActivePage = RootScreens.Buddies;
        RaisePropertyChanged("ActivePage", ActivePage);
    }

    public void OpenStore()
    {
        ActivePage = RootScreens.Store;
        RaisePropertyChanged("ActivePage", ActivePage);
    }
}
