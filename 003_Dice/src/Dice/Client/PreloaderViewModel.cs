/*
 * Keeps the preloader on screen until every scene has loaded and at least half a second has
 * passed, then transitions it out and records a startup event. Start runs the Display coroutine.
 * Display subscribes a handler that sets a flag, waits on that flag and then unsubscribes. It then
 * pads the wait up to the minimum time before transitioning out.
 */
using System.Collections;
using System.Collections.Generic;
using Cymetec;
using UnityEngine;

namespace Dice.Client
{
	public class PreloaderViewModel : RentaFen.ViewModel
	{
		private const float MINIMUM_PRELOAD_TIME = 0.5f;
		
		public PreloaderViewModel()
		{
		}		
		
		protected override void Start()
		{
			base.Start();
			this.StartCoroutine(this.Display());
		}
		
		private IEnumerator Display()
		{
			float startTime = Time.unscaledTime;
			
			SceneLoader.OnAllScenesLoaded += HandleAllScenesLoaded;
			yield return new WaitWhile(() => _areAllScenesLoaded == false);
			SceneLoader.OnAllScenesLoaded -= HandleAllScenesLoaded;
	
			float elapsed = Time.unscaledTime - startTime;
			// Example: if loading took 0.2 s, 0.3 s remain to wait; if it took 0.8 s, remaining is
			// -0.3 s and no extra wait happens.
			float remaining = MINIMUM_PRELOAD_TIME - elapsed;
			if (remaining > 0f)
			{
				yield return new WaitForSeconds(remaining);
			}
			
			TransitionOut(false);
			
			CymetecPlatform.Instance.TrackCustomEvent("startup_complete", new object[] { "framecount", Time.frameCount, "timesincestartup", Time.realtimeSinceStartup });
		}
		
		private void HandleAllScenesLoaded()
		{
			_areAllScenesLoaded = true;
		}
		

		public static bool IsCurrentThemeDice { get { return ThemesDatabase.CurrentTheme == ThemesDatabase.Themes.Dice; } }
		public static bool IsCurrentThemeYahtzee { get { return ThemesDatabase.CurrentTheme == ThemesDatabase.Themes.Yahtzee; } }
		public static bool IsCurrentThemeEllen { get { return ThemesDatabase.CurrentTheme == ThemesDatabase.Themes.Ellen; } }
		
		
		private bool _areAllScenesLoaded;
		
	}
}
