/*
 * Shows a frames-per-second readout. Start hides the object. Each time the object is enabled, a
 * coroutine republishes the formatted text once a second, computed from Unity's smoothed frame
 * time.
 */
using Dice.Client;
using RentaFen;
using System.Collections;
using TorneVik.Common;
using TorneVik.Client.Services;
using UnityEngine;

namespace Dice.Client
{
    public class FPSViewModel : ViewModel
    {
        public FPSViewModel()
        {           
        }
       
        protected override void Start()
        {
            base.Start();
            // The readout stays hidden until something else activates the object. Each activation
            // then runs OnEnable, which starts a fresh UpdateFps loop; Unity stops that loop again
            // when the object is deactivated.
            gameObject.SetActive(false);
        }

		protected override void OnEnable()
        {
            base.OnEnable();
            StartCoroutine(UpdateFps());
        }
		
		IEnumerator UpdateFps()
        {		
			while(true) 
			{
				yield return new WaitForSeconds(1);
				RaisePropertyChanged("FramesPerSecondText", FramesPerSecondText);
            }
        }
		
		public float FramesPerSecond
		{
			get
			{
                // A smoothed frame time of 0.025 seconds gives 40, which the text shows as "FPS:
                // 40".
                return 1 / Time.smoothDeltaTime;
			}
		}

        public string FramesPerSecondText
        {
            get
            {
                return string.Format("FPS: {0:n0}", FramesPerSecond);
            }
        }
    }
}
