/*
 * Reads up to three pages of first-time help text from an event's property group, where the
 * "TextSettings" entry holds a JSON object of string pairs. Get caches one parsed instance per
 * event name in a static map. PagesInFtue counts how many of the page title keys are present.
 */
using System.Collections.Generic;
using Dice.Client;
using Newtonsoft.Json;
using UnityEngine;
using TorneVik.Common;

public class CommunityHelpTextSettings
{
	/// <summary>
	/// Keyed by event Name and never cleared here, so an event keeps the text parsed the first time
	/// its name was seen.
	/// </summary>
	private static Dictionary<string, CommunityHelpTextSettings> _settingsByEvent = new Dictionary<string, CommunityHelpTextSettings>();

	private string _ftuePage1TitleText;

	private string _ftuePage1BodyText;

	private string _ftuePage2TitleText;

	private string _ftuePage2BodyText;

	private string _ftuePage3TitleText;

	private string _ftuePage3BodyText;

	private string _ftueBodyHeader2Text;

	public int PagesInFtue { get; private set; }

	/// <summary>
	/// With no event, no property group or no TextSettings entry, every text stays null and
	/// PagesInFtue stays 0.
	/// </summary>
	public CommunityHelpTextSettings(CommunityEventModel cEvent)
	{
		if (cEvent == null || cEvent.PropertyGroup == null)
		{
			return;
		}
		Dictionary<string, object> dictionary = cEvent.PropertyGroup.Deserialize();
		if (!dictionary.ContainsKey("TextSettings"))
		{
			return;
		}
		// A JSON null gives a null dictionary, which only logs a warning.
		Dictionary<string, string> dictionary2 = JsonConvert.DeserializeObject<Dictionary<string, string>>(dictionary["TextSettings"].AsString());
		if (dictionary2 != null)
		{
			SetTextSettings(dictionary2);
		}
		else
		{
			Debug.LogWarning("Community Event has no TextSettings");
		}
	}

	public static CommunityHelpTextSettings Get(CommunityEventModel cEvent)
	{
		CommunityHelpTextSettings value = null;
		if (cEvent == null || cEvent.PropertyGroup == null)
		{
			// Null input gets a new empty instance that is not cached.
			value = new CommunityHelpTextSettings(null);
		}
		else
		{
			if (_settingsByEvent.TryGetValue(cEvent.Name, out value))
			{
				return value;
			}
			value = new CommunityHelpTextSettings(cEvent);
			_settingsByEvent[cEvent.Name] = value;
		}
		return value;
	}

	private void SetTextSettings(Dictionary<string, string> values)
	{
		// Each title is counted on its own, so Title1 and Title3 without Title2 give 2 pages even
		// though the page 2 text is null.
		PagesInFtue = 0;
		if (values.TryGetValue("Title1", out _ftuePage1TitleText))
		{
			PagesInFtue++;
		}
		values.TryGetValue("Body1", out _ftuePage1BodyText);
		if (values.TryGetValue("Title2", out _ftuePage2TitleText))
		{
			PagesInFtue++;
		}
		values.TryGetValue("Body2", out _ftuePage2BodyText);
		if (values.TryGetValue("Title3", out _ftuePage3TitleText))
		{
			PagesInFtue++;
		}
		values.TryGetValue("Body3", out _ftuePage3BodyText);
		values.TryGetValue("BodyHeader2", out _ftueBodyHeader2Text);
	}

	public string FtuePage1TitleText => _ftuePage1TitleText;

	public string FtuePage1BodyText => _ftuePage1BodyText;

	public string FtuePage2TitleText => _ftuePage2TitleText;

	public string FtuePage2BodyText => _ftuePage2BodyText;

	public string FtuePage3TitleText => _ftuePage3TitleText;

	public string FtuePage3BodyText => _ftuePage3BodyText;

	public string FtueBodyHeader2Text => _ftueBodyHeader2Text;
}
