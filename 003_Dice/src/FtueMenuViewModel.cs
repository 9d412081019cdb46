/*
 * Drives a multi-slide lesson overlay. Assigning Lesson resets the position to slide 1, takes the
 * first slide that has an action URL as the deep link, and counts the slides. PreviousSlide and
 * NextSlide move within 1 to that count and raise a scroll event for the page view; segue
 * completion raises the current page again. Transition callbacks toggle the overlay background and
 * an active flag, which gates a hide-and-show blink on layout changes; transitioning out marks the
 * lesson complete. CloseFtue pops the view stack once per showing and reports a skip, while
 * FinishFtue closes the same way, then follows any deep link and raises a further presented event.
 */
using Dice.Client;
using Dice.Client.Modules.Localization;
using RentaFen;
using System.Collections.Generic;
using TorneVik.Common;
using TorneVik.Client.Services;
using UnityEngine;
using System.Collections;

public class FtueMenuViewModel : ViewModel
{
	private FtueLessonModel _lesson = null;
	private int _currentSlide = 0;
	private int _maxSlides;
	private bool _hasDeeplink = false;
	private string _deepLink;
	private bool _isClosing = false;
	private bool _segueInProgress = false;
	private bool _displayOverlayBackground = false;
	private bool _isActive = false;
	private IDomainEventHandler<ScreenLayoutChangedEvent> _layoutChangedHandler;
	
	public FtueMenuViewModel ()
	{
	}

    protected override void Start()
    {
        base.Start();

        // The handler is registered here and removed in OnDestroy. It only blinks while the lesson
        // is transitioned in and this component is active and enabled.
        _layoutChangedHandler = DomainEvents.RegisterDomainEventHandler<ScreenLayoutChangedEvent>(evt =>
        {
            if(_isActive && isActiveAndEnabled)
            {
                // The coroutine is run by the application rather than by this object, because
                // Blink deactivates this GameObject, and that would stop a coroutine owned by it.
                MojoApplication.StartApplicationCoroutine(Blink());
            }
        });
    }

    /// <summary>
    /// Deactivating for one frame and then reactivating makes Unity run OnDisable and OnEnable
    /// again; OnDisable also clears _isClosing.
    /// </summary>
    IEnumerator Blink()
    {
        gameObject.SetActive(false);
        yield return null;
        gameObject.SetActive(true);
    }
	
	public FtueLessonModel Lesson
	{
		get {
			return _lesson;
		}
		set {
			_lesson = value;
			_hasDeeplink = false;
			_deepLink = string.Empty;
			// Slides are counted from 1, so a lesson with 3 slides ranges from 1 to 3. For a null
			// lesson, _maxSlides keeps its earlier value.
			_currentSlide = 1;
			
			if (_lesson != null)
			{
				foreach (FtueLessonSlideModel slide in _lesson.Slides)
				{
					// Only the first slide with a non-null ActionUrl supplies the deep link; the
					// loop stops there, so any later URLs are ignored.
					if (slide.ActionUrl != null)
					{
						_hasDeeplink = true;
						_deepLink = slide.ActionUrl;
						break;
					}
				}
				_maxSlides = _lesson.Slides.Count;
			}
            RaisePropertyChanged();
		}
	}

    void OnDisable()
    {
        // This re-arms CloseFtue, so the view can close again the next time it is shown.
        _isClosing = false;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        DomainEvents.UnregisterDomainEventHandler(_layoutChangedHandler);
    }

    public bool DisplayOverlayBackground
    {
        get
        {
            return _displayOverlayBackground;
        }
        set
        {
            _displayOverlayBackground = value;
            RaisePropertyChanged("DisplayOverlayBackground", DisplayOverlayBackground);
        }
    }

    public override void OnWillTransitionIn() 
	{
        DisplayOverlayBackground = true;
        _isActive = true;
		base.OnWillTransitionIn();
	}
	
	public override void OnWillTransitionOut() 
	{
        base.OnWillTransitionOut();
        _isActive = false;
        DisplayOverlayBackground = false;
        // The lesson is reported complete on any transition out, whether it was skipped or
        // finished.
        if(_lesson != null)
        {
            CommonServiceFactory.GetService<FtueManager>().CompleteLesson(_lesson);
        }
	}

    public override void HandleSegueBegin()
    {
        base.HandleSegueBegin();
        _segueInProgress = true;
        RaisePropertyChanged("TransitionComplete", TransitionComplete);
    }
	
	public override void HandleSegueComplete() 
	{
        base.HandleSegueComplete();
        _segueInProgress = false;
        RaisePropertyChanged("TransitionComplete", TransitionComplete);
        // After the segue, the page view is scrolled to the current slide so that it matches
        // _currentSlide.
        if (this.isActiveAndEnabled)
        {
            FTUEScrollToPageEvent scroll = new FTUEScrollToPageEvent();
            scroll.pageScrolledTo = _currentSlide;
            DomainEvents.Raise(scroll);
        }
	}

    void OnLoaded()
    {
        CommonServiceFactory.Register(this);
        var views = CommonServiceFactory.GetService<Views>();
        views.FtueView = this;
        
    }
	
	#region Bindings
	public string Name
	{
		get
		{
			return _lesson == null ? null : _lesson.Name;
		}
	}
	
	/// <summary>
	/// The slides are enumerated lazily, so they come from whichever lesson is set at the moment
	/// the binding iterates.
	/// </summary>
	public IEnumerable<FtueLessonSlideModel> FtueSlides
	{
		get
		{
			foreach(FtueLessonSlideModel model in _lesson.Slides)
			{
				yield return model;
			}
		}
	}
	#endregion
	
	public void CloseFtue()
	{
		// Once the flag is set, repeated calls do nothing until OnDisable clears it; this keeps
		// the view stack from being popped twice.
		if(!_isClosing)
		{
			_isClosing = true;
			CommonServiceFactory.GetService<RootViewStack>().Pop(null);
			FtueLessonPresentedEvent lessonEvent = new FtueLessonPresentedEvent();
			lessonEvent.Lesson = _lesson;
			lessonEvent.WasSkipped = true;
			// The reported step is the 1-based slide the user was on when closing.
			lessonEvent.CurrentStep = _currentSlide;
			DomainEvents.Raise(lessonEvent);
		}
	}
	
	public void FinishFtue()
	{
		CloseFtue();
		
		if(_hasDeeplink)
		{
			CommonServiceFactory.GetService<DeepLinkManager>().RaiseDeepLink(_deepLink);
		}
		
		if(_lesson != null)
		{
			FtueLessonPresentedEvent lessonEvent = new FtueLessonPresentedEvent();
			lessonEvent.Lesson = _lesson;
			lessonEvent.CurrentStep = _currentSlide;
			DomainEvents.Raise(lessonEvent);
		}
	}

	public void PreviousSlide()
	{
		if(_currentSlide > 1)
		{
			_currentSlide--;
            FTUEScrollToPageEvent scroll = new FTUEScrollToPageEvent();
            scroll.pageScrolledTo = _currentSlide;
            DomainEvents.Raise(scroll);
            RaisePropertyChanged();
		}
	}
	
	public void NextSlide()
	{
		// NextSlide stops at _maxSlides: with 3 slides, calling it on slide 3 changes nothing and
		// raises no event.
		if(_currentSlide < _maxSlides)
		{
			_currentSlide++;
            FTUEScrollToPageEvent scroll = new FTUEScrollToPageEvent();
            scroll.pageScrolledTo = _currentSlide;
            DomainEvents.Raise(scroll);
            RaisePropertyChanged();
		}
	}
	
	public bool IsFirstSlide
	{
		get { 
			return _currentSlide == 1;
		}
	}
	
	public bool IsFinalSlide
	{
		get { 
			// A one-slide lesson is both the first and the final slide.
			return _currentSlide == _maxSlides;
		}
	}
	
	public string FinishButtonText
	{
		get { 
			// The finish button reads "Let's Go!" only when a deep link will follow; otherwise it
			// reads "Done".
			return _hasDeeplink ? LocalizationManager.GetString("LetsGo", "Let's Go!", "Shown on Ftue end button") : LocalizationManager.GetString("Done", "Done", "Shown on Ftue end button");
		}
	}

    public bool TransitionComplete
    {
        get
        {
            // This is false between HandleSegueBegin and HandleSegueComplete, and true at all
            // other times.
            return !_segueInProgress;
        }
    }
}
