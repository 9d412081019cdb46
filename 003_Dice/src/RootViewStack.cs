using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using RentaFen;

using Dice.Client;
using TorneVik.Common;
using Dice.Client.Modules.UI;
using TorneVik.Client.Services;
using Dice.Client.Modules.Localization;

[RegisteredSingleton]
public class RootViewStack : MonoBehaviour 
{
	internal class ViewEntry
	{
		internal ViewModel View { get; set; }
		internal bool IsIsolated { get; set; }
		internal bool AllowBack { get; set; }
	}
	
	private AlertManager _alertManager;
	private Stack<ViewEntry> _viewModels = new Stack<ViewEntry>();
	
	public ViewModel Current
	{
		get
		{
			ViewModel current = null;
			if (_viewModels.Count > 0)
			{
				ViewEntry currentEntry = _viewModels.Peek();
				current = currentEntry.View;
			}
			
			return current;
		}
	}
	
	private void Awake()
	{
		CommonServiceFactory.Register<RootViewStack>(this);
	}
	
	private IEnumerator Start()
	{
		yield return new WaitWhile(() => CommonServiceFactory.GetService<Views>().MainMenu == null);
		
		var mainMenu = CommonServiceFactory.GetService<Views>().MainMenu;
		
		_viewModels.Push( new ViewEntry{ View = mainMenu, AllowBack = false } );
	}
	
	private void Update()
	{
		if (_alertManager == null)
		{
			_alertManager = CommonServiceFactory.GetService<AlertManager>();
		}
		
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (_alertManager.AlertVisible)
			{
				if (!_alertManager.AlertVisible)
				{
					return;
				}
				DomainEvents.Raise( new HardwareBackEvent() );
			}
			else if (!CommonServiceFactory.GetService<NewUserExperienceManager>().IsVisible || NewUserExperienceManager.AllowHardwareBack)
			{
				var previousCount = _viewModels.Count;
				DomainEvents.Raise( new HardwareBackEvent() );
				if (previousCount != _viewModels.Count)
				{
					return;
				}
				if (_viewModels.Count > 1 &&
					_viewModels.Peek().AllowBack && 
					(_viewModels.Peek().View == null || _viewModels.Peek().View.IsNavigationLocked == false)
				)
				{
					Pop();
				}
				else if (_viewModels.Count <= 1)
				{
					var title = LocalizationManager.GetString("ExitApplicationTitle", "Exit?", "The title of the exit popup");
					var body = LocalizationManager.GetString("ExitApplicationBody", "Would you like to exit?", "The body of the exit popup");
					var yes = LocalizationManager.GetString("ExitYes", "Exit", "The yes button label for the exit popup");
					var no = LocalizationManager.GetString("ExitNo", "Cancel", "The no button label for the exit popup");
					var exitAlert = new AlertEvent 
					{ 
						Title = title, 
						Message = body, 
						ActionLabel = yes,
						DeclineLabel = no,
						
						OnAccept = () => 
						{ 
#if UNITY_ANDROID

							if (Application.platform == RuntimePlatform.Android)
							{
								var activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
								activity.Call<bool>("moveTaskToBack", true);
							}
							else
#endif
							{
								Application.Quit();
							}
						},
						
						OnDismiss = () => 
						{ 
						},
						
						IsConfirm = true
					};
					DomainEvents.Raise( exitAlert );
				}
			}
		}
	}
	
	public void Push(ViewModel destination, bool isIsolated = false, bool allowBack = true)
	{
		Push(destination, isIsolated, allowBack, false);
	}

    public void Push(ViewModel destination, bool isIsolated, bool allowBack, bool ignoreOngoingTransition)
	{
		if (Singleton<FeatureService>.Instance.HasFeature("DiceUXV5") &&
			Current == CommonServiceFactory.GetService<MainLobbyViewModel>() &&
			!(destination is BaseGameBoardViewModel) &&
			!(destination is LoginViewModel) &&
			!(destination is TutorialViewModel) &&
			!(destination is ScratcherViewModel))
		{
			return;
		}
		
		// abort if the destination is transitioning or already the current screen
		if (destination.IsTransitioning || destination == Current)
			return;
		
		// bail out if the currently visible screen is modal, unless the new screen is isolated
		if (_viewModels.Count > 0)
		{
			var currentViewModel = _viewModels.Peek().View;
			if (currentViewModel.IsModal && !isIsolated)
				return;
			
			if (isIsolated)
			{
				destination.Transition(null, false);
			}
			else
			{
				if (!ignoreOngoingTransition && currentViewModel.IsTransitioningInHierarchy)
					return;
				
				currentViewModel.TransitionTo(destination, false);
			}
		}
		
		_viewModels.Push( new ViewEntry{ View = destination, IsIsolated = isIsolated, AllowBack = allowBack } );
		
		var rootViewChangedEvent = new RootViewChangedEvent();
		rootViewChangedEvent.NewDepth = _viewModels.Count;
		rootViewChangedEvent.NewView = destination;
		DomainEvents.Raise(rootViewChangedEvent);
	}
	
	public void Remove(ViewModel vm, bool segueRemovedView = true)
	{
		// there may well be a better way, but this seems to work fine
		// the goal is to find a view in the current hierarchy and remove it, without disturbing any other screens
		
		List<ViewEntry> newViewModels = new List<ViewEntry>();
		bool segueView = false;
		while (_viewModels.Count > 0)
		{
			ViewEntry entry = _viewModels.Pop();
			
			if (segueView)
			{
				segueView = false; // last loop iteration set this to true
				if (!entry.View.IsVisible || !entry.View.gameObject.activeSelf)
				{
					if (segueRemovedView)
					{
						MojoApplication.Instance.SegueManager.Segue(
							entry.View.GetComponent<Segue>(), 
							null, 
							entry.View, 
							true);
					}
				}
			}
			
			if (entry.View == vm)
			{
				segueView = true;
			}
			else
			{
				newViewModels.Add(entry);
			}
		}
		_viewModels.Clear();
		
		for (int i = newViewModels.Count - 1; i >= 0; --i)
		{
			_viewModels.Push(newViewModels[i]);
		}
		
		if (_viewModels.Count > 0)
		{
			var rootViewChangedEvent = new RootViewChangedEvent();
			rootViewChangedEvent.NewDepth = _viewModels.Count;
			rootViewChangedEvent.NewView = _viewModels.Peek().View;
			DomainEvents.Raise(rootViewChangedEvent);
		}
	}
	
	public void Pop(ViewModel popTo = null)
	{
		if (_viewModels.Count == 0)
		{
			return;
		}
		
		ViewEntry sourceEntry = _viewModels.Peek();
		if (sourceEntry != null && sourceEntry.View != null && sourceEntry.View.IsTransitioning)
		{
			return;
		}
		
		
		if (popTo == null)
		{
			Pop(_viewModels.Peek(), null);
		}
		else
		{
			ViewEntry sourceEntry2 = _viewModels.Peek();
			while (sourceEntry2.View != popTo)
			{
				Pop(sourceEntry2, popTo);
				if (_viewModels.Count <= 1)
				{
					break;
				}
				
				sourceEntry2 = _viewModels.Peek();
			}	
		}
	}
	
	private void Pop(ViewEntry source, ViewModel transitionTarget)
	{
		_viewModels.Pop();
		
		bool isThereAForwardView = _viewModels.Count > 0;
		
		if (source != null && source.View != null)
		{
			if (source.IsIsolated)
			{
				source.View.TransitionOut(false);
			}
			else if (isThereAForwardView)
			{
				if (_viewModels.Peek().View == transitionTarget || transitionTarget == null)
				{
					if (_viewModels.Peek().View == null)
					{
						Pop(source, null);
						return;
					}
					
					source.View.TransitionTo(_viewModels.Peek().View, true);
				}
				else
				{
					source.View.TransitionOut(true);
				}
			}
			else
			{
				source.View.TransitionOut(true);
			}
		}
		
		var rootViewChangedEvent = new RootViewChangedEvent();
		rootViewChangedEvent.NewDepth = _viewModels.Count;
		rootViewChangedEvent.NewView = isThereAForwardView ? _viewModels.Peek().View : null;
		DomainEvents.Raise(rootViewChangedEvent);
	}
	
	public void Swap(ViewModel destination, bool isIsolated = false, bool allowBack = true)
	{
		if (_viewModels.Count > 1)
		{
			Pop();
		}
		Push(destination, isIsolated, allowBack, true);
	}
	
	public void SwapTo(ViewModel destination, ViewModel popTo, bool isIsolated = false, bool allowBack = true)
	{
		Pop(popTo);
		Push(destination, isIsolated, allowBack, true);
	}
	

	public int Count
	{
		get { return _viewModels.Count; }
	}
}
