/*
 * Raises alert events and checks, through the dialog's title text, that they are shown one at a
 * time in the order raised, each dismissed by a click on the dialog's button. The first three are
 * raised in the same frame and the next three a second apart; after each batch the dialog must go
 * inactive.
 */
using UnityEngine;
using System.Collections;

using Dice.Client;
using Dice.Client.Modules.UI;
using TMPro;
using TorneVik.Client.Services;

public class AlertTests : MonoBehaviour
{
	/// <summary>
	/// Found once by VerifyAlert and reused; VerifyInactive reads it without looking it up, so
	/// VerifyAlert has to run first.
	/// </summary>
	GameObject _alertDialogTitle;

	// Use this for initialization
	IEnumerator Start()
	{
		yield return null;

		for (int i = 0; i < 3; i++)
		{
			AlertEvent alertEvent = new AlertEvent();
			alertEvent.Title = "Title " + i;
			alertEvent.Message = "Message " + i;
			DomainEvents.Raise(alertEvent);
		}

		yield return null;

		yield return StartCoroutine(VerifyAlert("Title 0"));
		ClickOK();
		yield return StartCoroutine(VerifyAlert("Title 1"));
		ClickOK();
		yield return StartCoroutine(VerifyAlert("Title 2"));
		ClickOK();
		
		yield return StartCoroutine(VerifyInactive());

		for (int i = 3; i < 6; i++)
		{
			AlertEvent alertEvent = new AlertEvent();
			alertEvent.Title = "Title " + i;
			alertEvent.Message = "Message " + i;
			DomainEvents.Raise(alertEvent);

			yield return new WaitForSeconds(1);
		}

		yield return StartCoroutine(VerifyAlert("Title 3"));
		ClickOK();
		yield return StartCoroutine(VerifyAlert("Title 4"));
		ClickOK();
		yield return StartCoroutine(VerifyAlert("Title 5"));
		ClickOK();

		yield return StartCoroutine(VerifyInactive());

		IntegrationTest.Pass();
	}

	void ClickOK()
	{
        BindingAutomation.Click("Canvas/AlertDialog/Dialog/Button");
	}

	IEnumerator VerifyInactive()
	{
		float elapsed = 0;
		// Polls every frame for up to about 10 seconds of summed frame time, then checks once more
		// and fails if the dialog is still active.
		while (_alertDialogTitle.activeInHierarchy && elapsed < 10)
		{
			elapsed += Time.deltaTime;
			yield return null;
		}
		if (_alertDialogTitle.activeInHierarchy)
		{
			IntegrationTest.Fail("Alert should no longer be visible");
		}
	}

	IEnumerator VerifyAlert(string expectedTitle)
	{
		if (_alertDialogTitle == null)
		{
			_alertDialogTitle = GameObject.Find("Canvas/AlertDialog/Dialog/Title");
		}

		if (_alertDialogTitle == null)
		{
			IntegrationTest.Fail("Alert should have become visible");
			yield break;
		}

		float elapsed = 0;

		string actualText = _alertDialogTitle.GetComponent<TextMeshProUGUI>().text;
		// The text is read again every frame until it matches or about 10 seconds of frame time
		// have passed, so an alert that shows up a few frames after the click still passes.
		while (actualText != expectedTitle && elapsed < 10)
		{
			elapsed += Time.deltaTime;
			actualText = _alertDialogTitle.GetComponent<TextMeshProUGUI>().text;
			yield return null;
		}
		if (actualText != expectedTitle)
		{
			IntegrationTest.Fail("Alert should have been showing " + expectedTitle + " but was showing " + actualText);
		}
	}
}
