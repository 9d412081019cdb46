/*
 * Decides at startup whether to show the tutorial entry view and removes it afterwards. Start runs
 * DisplayTutorialCheck at once if TorneVik services are ready; otherwise it hides the object and
 * waits for their init event. With no user logged in, DisplayTutorialCheck shows the view, pushes
 * it onto the root stack and marks login incomplete. Otherwise it marks login complete and
 * destroys the object. StartTutorial and Skip each leave the view, set
 * NewUserExperienceManager.IsTutorial and hand DeleteWhenFinished to an application-level
 * coroutine, which destroys the object once it is inactive.
 */
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using Dice.Client;
using System.Collections;

public class TutorialViewModel : ViewModel
{
    private RootViewStack _viewStack;
    /// <summary>
    /// Static, so it is shared across instances and stays set. Once deletion is scheduled,
    /// StartTutorial and Skip do nothing.
    /// </summary>
    private static bool _hasScheduledDelete = false;

    private IDomainEventHandler<TorneVikServicesInitializedEvent> _initEventHandler;

    private void Awake()
    {
        // Registered in Awake so other code can fetch this instance through CommonServiceFactory.
        CommonServiceFactory.Register<TutorialViewModel>(this);
    }

    protected override void Start()
    {
        base.Start();
        if (TorneVikServices.IsInitialized)
        {
            DisplayTutorialCheck();
        }
        else
        {
            _initEventHandler = DomainEvents.RegisterDomainEventHandler<TorneVikServicesInitializedEvent>((evt) =>
            {
                DisplayTutorialCheck();
            });
            // Stays hidden until the init event; DisplayTutorialCheck activates it again when the
            // tutorial is to be shown.
            gameObject.SetActive(false);
        }
    }

    IEnumerator PushAfterRootViewIsPopulated()
    {
        // Waits until the root stack holds at least one view before pushing this one onto it.
        yield return new WaitWhile(() =>
        {
            return CommonServiceFactory.GetService<RootViewStack>().Count == 0;
        });

        CommonServiceFactory.GetService<RootViewStack>().Push(this);
    }

    public bool DisplayTutorialCheck()
    {
        bool shown = false;
        if (!Singleton<UserService>.Instance.IsLoggedIn)
        {
            // Show the tutorial
            gameObject.SetActive(true);
            // The coroutine runs on this object, so the object must be active before it starts.
            StartCoroutine(PushAfterRootViewIsPopulated());
            CommonServiceFactory.GetService<AuthenticationManager>().HasCompletedLogin = false;
            shown = true;
        }
        else
        {
            // Tutorial not supposed to show
            CommonServiceFactory.GetService<AuthenticationManager>().HasCompletedLogin = true;
            Delete();
        }
        return shown;
    }

    public void StartTutorial()
    {
        if (!_hasScheduledDelete)
        {
            if (_viewStack == null)
            {
                _viewStack = CommonServiceFactory.GetService<RootViewStack>();
            }
            CommonServiceFactory.GetService<SceneLoader>().LoadSceneForViewModel<TutorialGameboardViewModel>(gameboardView =>
            {
                // Pops only when the tutorial view is active and on top, so no other view is
                // removed.
                if (this.IsActiveAndOnTopOfViewStack())
                {
                    _viewStack.Pop();
                }
                gameboardView.Show();
                NewUserExperienceManager.IsTutorial = true;
                // Deletion waits for this object to go inactive, and that would stop a coroutine
                // started on the object itself.
                MojoApplication.StartApplicationCoroutine(DeleteWhenFinished(this));
            });
        }
    }

    public void Skip()
    {
        if (!_hasScheduledDelete)
        {
            if (_viewStack == null)
            {
                _viewStack = CommonServiceFactory.GetService<RootViewStack>();
            }

            _viewStack.Pop();
            LoginViewModel.Show(null, null, true);

            DomainEvents.Raise(new TutorialCompletedEvent { Skipped = true });
            NewUserExperienceManager.IsTutorial = false;
            MojoApplication.StartApplicationCoroutine(DeleteWhenFinished(this));
        }
    }

    private void Delete()
    {
        // A handler exists only when services were not ready at Start.
        if (_initEventHandler != null)
        {
            DomainEvents.UnregisterDomainEventHandler<TorneVikServicesInitializedEvent>(_initEventHandler);
        }
        Destroy(gameObject);
        MojoApplication.ScheduleUnloadResources();
    }

    private static IEnumerator DeleteWhenFinished(TutorialViewModel vm)
    {
        if (!_hasScheduledDelete)
        {
            _hasScheduledDelete = true;
            // Destroys the view only after it is no longer active in the hierarchy.
            yield return new WaitWhile(() =>
            {
                return vm.gameObject.activeInHierarchy;
            });
            vm.Delete();
        }
    }
}
