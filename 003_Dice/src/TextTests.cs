/*
 * Checks the FriendlyText extension on TimeSpan against fixed strings for spans with days, with
 * hours, with minutes only and with seconds only. Units are expected to be joined with colons and
 * leading zero units dropped, while a zero inside the span still shows, as the 0m in 2d:4h:0m:10s.
 */
using System;
using System.Collections;
using Dice.Client;
using UnityEngine;
using TorneVik.Client.Services;

public class TextTests : MonoBehaviour
{
    private IEnumerator Start()
    {
        yield return null;
        var span = new TimeSpan(8, 30, 30);
        var friendlyText = span.FriendlyText();
        IntegrationTest.Assert(friendlyText == "8h:30m:30s", 
            "TimeSpan format is incorrect for span of hours: result was [" + friendlyText + "]");
        
        span = new TimeSpan(2, 4, 0, 10);
        friendlyText = span.FriendlyText();
        IntegrationTest.Assert(friendlyText == "2d:4h:0m:10s", 
            "TimeSpan format is incorrect for span of days: result was [" + friendlyText + "]");
        
        // One minute and two seconds: once minutes appear the expected string pads seconds to two
        // digits, giving 1m:02s.
        span = new TimeSpan(0, 1, 2);
        friendlyText = span.FriendlyText();
        IntegrationTest.Assert(friendlyText == "1m:02s", 
            "TimeSpan format is incorrect for span of days: result was [" + friendlyText + "]");
        
        span = new TimeSpan(0, 12, 12);
        friendlyText = span.FriendlyText();
        IntegrationTest.Assert(friendlyText == "12m:12s", 
            "TimeSpan format is incorrect for span of days: result was [" + friendlyText + "]");
        
        span = new TimeSpan(0, 0, 0, 59);
        friendlyText = span.FriendlyText();
        IntegrationTest.Assert(friendlyText == "59s", 
            "TimeSpan format is incorrect for span of days: result was [" + friendlyText + "]");
        
        // Seconds alone are expected unpadded, so two seconds give 2s.
        span = new TimeSpan(0, 0, 2);
        friendlyText = span.FriendlyText();
        IntegrationTest.Assert(friendlyText == "2s", 
            "TimeSpan format is incorrect for span of days: result was [" + friendlyText + "]");
        
        IntegrationTest.Pass();
    }
}
