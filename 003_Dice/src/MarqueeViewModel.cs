/*
 * Binds a promotional banner model. SetData stores the model and, when it names a background,
 * loads that sprite asynchronously and republishes BackgroundImage. While the object is enabled, a
 * once-a-second coroutine republishes TimeRemaining: the span from approximate server time to the
 * model's end time, shown as zero once the end has passed. Clicking follows the marquee's deep
 * link if it has one; otherwise it opens the details of the event whose Id matches the marquee.
 */
using System;
using UnityEngine;
using RentaFen;
using System.Collections;
using Dice.Client;
using TorneVik.Common;
using Dice.Client.Modules.Localization;
using TorneVik.Client.Services;

public class MarqueeViewModel : ViewModel
{
    private MarqueeModel _marquee;
    private Sprite _backgroundImage;
    protected Coroutine _updateTimerCoroutine;
	
	public MarqueeViewModel()
	{
		
	}

    public override void SetData(object data)
    {
        _marquee = data as MarqueeModel;

        // Without a model or a background, SetData returns without loading anything, and the text
        // bindings then return null.
        if (_marquee == null || _marquee.BannerBackground == null)
        {
            return;
        }

            CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_marquee.BannerBackground, texture =>
            {
                _backgroundImage = texture;
                RaisePropertyChanged("BackgroundImage", BackgroundImage);
            });
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // The coroutine handle is passed by ref so the helper can track the running timer across
        // repeated enables.
        this.StartOrRestartCoroutine(ref _updateTimerCoroutine, UpdateTimer());
    }
	
	protected IEnumerator UpdateTimer()
	{
		while (true)
		{
			yield return new WaitForSeconds(1);
			RaisePropertyChanged("TimeRemaining", TimeRemaining);
		}
	}
		
    public Sprite BackgroundImage
    {
        get
        {
            return _backgroundImage != null ? _backgroundImage : null;
        }
    }

    public string Title
    {
        get
        {
            return _marquee != null && _marquee.Title != null ? _marquee.Title : null;
        }
    }

    public string SubTitle
    {
        get
        {
            return _marquee != null && _marquee.Subtitle != null ? _marquee.Subtitle : null;
        }
    }

    public string ButtonText
    {
        get
        {
            // When the model has no button text, the localized "Enter" is used.
            return _marquee != null && _marquee.ButtonText != null ? _marquee.ButtonText : LocalizationManager.GetString("EnterButton", "Enter", "Shown on buttons that say Enter");
        }
    }

    public string TimeRemaining
    {
        get
        {
            if (_marquee == null)
            {
                return null;
            }
			
            if (_marquee.EndTime <NetworkService.ApproximateServerTime)
            {
                // A zero-length span is shown once the end time has passed, so the countdown does
                // not go negative.
                return new TimeSpan().FriendlyText();
            }

             // For example, 90 seconds before the end, this gives a span of 1 minute 30 seconds
             // for FriendlyText to render.
             TimeSpan timeRemaining = _marquee.EndTime - NetworkService.ApproximateServerTime;
             return timeRemaining.FriendlyText();
        }
    }

    public void OnClickMarquee()
    {
        if (string.IsNullOrEmpty(_marquee.DeepLinkUrl))
        {
            var eventsManager = CommonServiceFactory.GetService<EventManager>();

            // The loop stops at the first event whose Id matches the marquee; if none matches,
            // nothing opens.
            foreach (var eventModel in eventsManager.Events.NullSafeEnumerable())
            {
                if (eventModel.Id != _marquee.Id)
                {
                    continue;
                }

                eventsManager.OpenEventDetails(eventModel);

                break;
            }
        }
        else
        {
            CommonServiceFactory.GetService<DeepLinkManager>().RaiseDeepLink(_marquee.DeepLinkUrl);
        }
    }

    public int DurationSeconds
    {
        get
        {
            // DurationSeconds is 0 when no model is set.
            return _marquee == null ? 0 : _marquee.DurationSeconds;
        }
    }
}
