/*
 * Client behaviours for view-driven visibility, constant spinning and screen layout tracking. The
 * screen manager registers itself as a service in Awake and turns auto-rotation off, then after
 * the splash screen polls the screen size every quarter second. Each size change or regained focus
 * reapplies the orientation policy, refreshes one reused ScreenLayoutChangedEvent and raises it
 * through DomainEvents.
 */
using UnityEngine;
using System.Collections;
using RentaFen;
using TorneVik.Client.Services;
using TorneVik.Common;
using Dice.Client.Modules.UI;

namespace Dice.Client
{
	/// <summary>
	/// Renderers are gathered once in Start, so ones added later are not toggled.
	/// </summary>
	public class RootViewStackVisibility : MonoBehaviour 
	{
		private ViewModel _attachedViewModel;
		private Renderer[] _renderers;
		private IDomainEventHandler<RootViewChangedEvent> _rootViewChangedHandler;
		
		private void Start()
		{
			_renderers = GetComponentsInChildren<Renderer>();
			// The handler is removed in OnDestroy.
			_rootViewChangedHandler = DomainEvents.RegisterDomainEventHandler<RootViewChangedEvent>( evt =>	
			{
				// The parent ViewModel is found lazily; if there is none, renderers show only for
				// events whose NewView is null, such as a pop that empties the stack.
				if (_attachedViewModel == null)
				{
					_attachedViewModel = GetComponentInParent<ViewModel>();
				}
				
				for (var i = 0; i < _renderers.Length; ++i)
				{
					_renderers[i].enabled = evt.NewView == _attachedViewModel;
				}
			});
		}

		private void OnDestroy()
		{
			DomainEvents.UnregisterDomainEventHandler(_rootViewChangedHandler);
		}
	}
	
	
	public class Rotor : MonoBehaviour
	{
		[SerializeField]
		private Vector3 _localDegreesPerSecond;
		
		private void OnEnable()
		{
			StartCoroutine(this.Run());
		}
		
		private IEnumerator Run()
		{
			while (true)
			{
				yield return null;

				// At 90 degrees per second on Y and 60 frames per second, each frame adds 1.5
				// degrees.
				this.transform.localEulerAngles += _localDegreesPerSecond * Time.deltaTime;
			}
		}
	}
	
	public class ScreenLayoutChangedEvent : TorneVik.Common.IDomainEvent
	{
		public bool IsLandscape { get; set; }

		public int Width { get; set; }

		public int Height { get; set; }
		
		public float DiagonalInches { get; set; }
		
		public override string ToString ()
		{
			return string.Format("[ScreenLayoutChangedEvent: IsLandscape={0}, Width={1}, Height={2}, " +
				"DiagonalInches={3:n1}]", IsLandscape, Width, Height, DiagonalInches);
		}
	}
	
	[RegisteredSingleton]
	public class ScreenManager : MonoBehaviour 
	{
		[SerializeField]
		private RectTransform _leftContainer;

		[SerializeField]
		private RectTransform _rightContainer;

		// Internal fields
		private int _previousScreenWidth;
		/// <summary>
		/// Both start at 0, so the first poll after the splash screen always counts as a change.
		/// </summary>
		private int _previousScreenHeight;
		private float _dotsPerInch;
		private bool _hasMetrics;
		
		/// <summary>
		/// Reused for every raise, so listeners holding it see later values.
		/// </summary>
		private ScreenLayoutChangedEvent _screenChangedEvent = new ScreenLayoutChangedEvent();
		
		public bool IsLandscape
		{
			get { return _screenChangedEvent.IsLandscape; }
		}
		
		public float DiagonalInches
		{
			get { return _screenChangedEvent.DiagonalInches; }
		}
		
		public bool IsLargeScreen
		{
			// Example: 1080x1920 at 480 dpi gives a diagonal of about 2203 pixels, or 4.6 inches,
			// so it is not a large physical screen, yet it is large since both sides reach 1080.
			get { return IsLandscape || IsLargePhysicalScreen || (Screen.width >= 1080 && Screen.height >= 1080); }
		}
		
		private bool IsLargePhysicalScreen
		{
			get { return DiagonalInches >= 6f; }
		}
		
		public bool IsReady
		{
			get { return _hasMetrics; }
		}
		
		public bool IsScreenOrientationLocked
		{
			get
			{
				bool isLocked = false;

				// Reads Android's accelerometer_rotation setting through JNI; 0 means auto-rotate
				// is off.
				using (var unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				{
					var activity = unity.GetStatic<AndroidJavaObject>("currentActivity");
					using (var system = new AndroidJavaClass("android.provider.Settings$System"))
					{
						var resolver = activity.Call<AndroidJavaObject>("getContentResolver");
						var position = system.CallStatic<int>("getInt", resolver, "accelerometer_rotation");
						isLocked = (position == 0);
					}
				}
				
				return isLocked;
			}
		}
		
		private void Awake()
		{
			_dotsPerInch = Screen.dpi;
		
			var disableRotation = false;
			
			Screen.autorotateToPortraitUpsideDown = disableRotation;
			Screen.autorotateToPortrait = disableRotation;
			Screen.autorotateToLandscapeRight = disableRotation;
			Screen.autorotateToLandscapeLeft = disableRotation;

			// Computed once from the startup size; if Screen.dpi reports 0 the division gives
			// infinity and the screen counts as large physical.
			_screenChangedEvent.DiagonalInches = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / _dotsPerInch;
			
			StartCoroutine(HandleFullScreen());
			
			CommonServiceFactory.Register<ScreenManager>(this);
		}
		
		private void UpdateScreenMetrics()
		{
			_screenChangedEvent.IsLandscape = Screen.width > Screen.height;
			_screenChangedEvent.Width = Screen.width;
			_screenChangedEvent.Height = Screen.height;
			
			_hasMetrics = true;
			
			Debug.Log("ScreenManager: Screen metrics: " + _screenChangedEvent +
				" IsLargeScreen = " + IsLargeScreen +
				" IsLargePhysicalScreen = " + IsLargePhysicalScreen);
		}
		
		private IEnumerator Start()
		{
			yield return null;
			
			Application.targetFrameRate = 60;
			
			yield return new WaitWhile(() => Application.isShowingSplashScreen);
			
			EnforceOrientation();

			while (true)
			{
				if (Screen.width != _previousScreenWidth || Screen.height != _previousScreenHeight)
				{
					UpdateOrientation();
				}
				
				yield return new WaitForSeconds(0.25f);
			}
		}
		
		private void EnforceOrientation()
		{
			// If the screen orientation lock is enabled, disable Unity's auto-rotation to avoid possible platform conflicts.
			if (IsScreenOrientationLocked)
			{
				var disableRotation = false;
				Screen.autorotateToPortraitUpsideDown = disableRotation;
				Screen.autorotateToPortrait = disableRotation;
				Screen.autorotateToLandscapeRight = disableRotation;
				Screen.autorotateToLandscapeLeft = disableRotation;
			}
			else
			{
				// Landscape is allowed only on screens of 6 inches or more; portrait is always
				// allowed, and smaller screens are pinned to Portrait.
				Screen.autorotateToLandscapeRight = IsLargePhysicalScreen;
				Screen.autorotateToLandscapeLeft = IsLargePhysicalScreen;
				
				Screen.autorotateToPortraitUpsideDown = true;
				Screen.autorotateToPortrait = true;
				
				var desiredOrientation = IsLargePhysicalScreen ? ScreenOrientation.AutoRotation : ScreenOrientation.Portrait;
				Screen.orientation = desiredOrientation;
			}
		}
		
		private void OnApplicationFocus(bool hasFocus)
		{
			// Runs even when the size is unchanged, so the lock setting is read again after the
			// app regains focus.
			if ((!Application.isShowingSplashScreen) && hasFocus)
			{
				UpdateOrientation();
			}
		}
		
		private void UpdateOrientation()
		{
			EnforceOrientation();
			UpdateScreenMetrics();
			DomainEvents.Raise(_screenChangedEvent);
			// Recorded after raising, so the polling loop handles each change once.
			_previousScreenWidth = Screen.width;
			_previousScreenHeight = Screen.height;
		}
		
		/// <summary>
		/// Keeps full screen on until the splash is gone and SceneLoader reports all scenes loaded.
		/// </summary>
		private IEnumerator HandleFullScreen()
		{
			Screen.fullScreen = true;
			yield return new WaitUntil(() => {
				return (!Application.isShowingSplashScreen) &&
					CommonServiceFactory.ServiceExists<SceneLoader>() && 
					CommonServiceFactory.GetService<SceneLoader>().AllScenesLoaded;
			});
			Screen.fullScreen = false;
		}
	}
}
