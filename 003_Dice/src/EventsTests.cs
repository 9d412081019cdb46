/*
 * Checks that EventMarqueeViewModel exposes usable values after its MarqueeData is set. It creates
 * a GameObject carrying the component, assigns a MarqueeModel filled with sample values, yields
 * one frame, and then fails the test for any property that is null, empty or out of range. Start
 * runs that check to completion and then reports Pass.
 */
using System.Collections;
using UnityEngine;
using TorneVik.Common;
using System;

public class EventsTests : MonoBehaviour
{
	IEnumerator Start ()
	{
		yield return null;
        // Pass follows the check, and the check itself reports only through Fail.
        yield return StartCoroutine(TestEventMarqueeViewModel());
        IntegrationTest.Pass();
		yield break;
	}

    private IEnumerator TestEventMarqueeViewModel()
    {
        // Create a temporary Game Object
        GameObject go = new GameObject("TestEventMarqueeViewModel", new Type[] { typeof(EventMarqueeViewModel) });
        // Get a copy of the currently added EventMarqueeViewModel Component
        EventMarqueeViewModel eventMarqueeViewModel = go.GetComponent<EventMarqueeViewModel>();
        // Create a dummy MarqueeData
        MarqueeModel dummyMarquee = new MarqueeModel();
        // Every sample value clears the checks below: the strings are non-empty, the duration is
        // 30 (the check allows -1 and above), and Id 1337 and Order 1 are both at least 0.
        dummyMarquee.BannerBackground   = "Banner Background";
        dummyMarquee.ButtonText         = "Button Text!";
        dummyMarquee.DeepLinkUrl        = "The deepest of links";
        dummyMarquee.DurationSeconds    = 30;
        // EndTime is set about 30 seconds after DateTime.Now here and StartTime is read a moment
        // later, so EndTime minus StartTime is just under 30 seconds and stays positive.
        dummyMarquee.EndTime            = DateTime.Now.AddSeconds(30.0);
        dummyMarquee.IconUrl            = "awesome icon link";
        dummyMarquee.Id                 = 1337;
        dummyMarquee.Order              = 1;
        dummyMarquee.StartTime          = DateTime.Now;
        dummyMarquee.Subtitle           = "a quite subordinate title";
        dummyMarquee.Title              = "the center-of-the-show title";
        // Set the Event Marquee View Model's MarqueeData
        eventMarqueeViewModel.MarqueeData = dummyMarquee;
        // Yield so that the EventMarqueeViewModel can do its Start
        yield return null;
        // Check values for validity
        if (eventMarqueeViewModel.MarqueeData == null)
            IntegrationTest.Fail("EventMarqueeViewModel - eventMarqueeViewModel.MarqueeData is Null!");
        if (string.IsNullOrEmpty(eventMarqueeViewModel.BannerBackground))
            IntegrationTest.Fail("EventMarqueeViewModel - eventMarqueeViewModel.BannerBackground is Null or Empty!");
        if (string.IsNullOrEmpty(eventMarqueeViewModel.ButtonText))
            IntegrationTest.Fail("EventMarqueeViewModel - eventMarqueeViewModel.ButtonText is Null or Empty!");
        if (string.IsNullOrEmpty(eventMarqueeViewModel.DeepLinkUrl))
            IntegrationTest.Fail("EventMarqueeViewModel - eventMarqueeViewModel.DeepLinkUrl is Null or Empty!");
        // Only values below -1 fail, so -1 itself passes.
        if (eventMarqueeViewModel.DurationSeconds < -1)
            IntegrationTest.Fail("EventMarqueeViewModel - eventMarqueeViewModel.DurationSeconds is < -1!");
        // A difference of zero also fails, so equal start and end times are rejected.
        if ((eventMarqueeViewModel.EndTime - eventMarqueeViewModel.StartTime).TotalMilliseconds <= 0.0)
            IntegrationTest.Fail("EventMarqueeViewModel - eventMarqueeViewModel.EndTime is sooner than eventMarqueeViewModel.StartTime!");
        if (string.IsNullOrEmpty(eventMarqueeViewModel.Icon))
            IntegrationTest.Fail("EventMarqueeViewModel - eventMarqueeViewModel.Icon is Null or Empty!");
        if (eventMarqueeViewModel.Id < 0)
            IntegrationTest.Fail("EventMarqueeViewModel - eventMarqueeViewModel.Id is < 0!");
        if (eventMarqueeViewModel.Order < 0)
            IntegrationTest.Fail("EventMarqueeViewModel - eventMarqueeViewModel.Order is < 0");
        if (string.IsNullOrEmpty(eventMarqueeViewModel.Subtitle))
            IntegrationTest.Fail("EventMarqueeViewModel - eventMarqueeViewModel.Subtitle is Null or Empty!");
        if (string.IsNullOrEmpty(eventMarqueeViewModel.Title))
            IntegrationTest.Fail("EventMarqueeViewModel - eventMarqueeViewModel.Title is Null or Empty!");
        yield break;
    }
}
