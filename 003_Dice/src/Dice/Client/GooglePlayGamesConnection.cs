/*
 * Runs a Google Play Games sign-in through a native authenticator object and hands the resulting
 * auth code, or null, to a single callback. Connect creates the Java class handles on the calling
 * thread. It then schedules background work that attaches the thread to the JVM, builds the
 * authenticator and calls connect, passing this game object's name. OnGooglePlayGamesConnected
 * fetches the auth code in a second background job and calls the callback from that job's
 * completion action. OnGooglePlayGamesConnectionFailed calls the callback with null.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

namespace Dice.Client
{
	/// <summary>
	/// Manages Google Play Games authentication via the native GoogleAuthenticator.java
	/// </summary>
	public class GooglePlayGamesConnection : MonoBehaviour
	{
		/// <summary>
		/// Empty constructor; all setup happens in Awake, Start and Connect.
		/// </summary>
		public GooglePlayGamesConnection()
		{
		}

		private static readonly string _clientId = "YOUR_WEB_CLIENT_ID.apps.googleusercontent.com";

		private AndroidJavaObject _authenticator;

		private AndroidJavaClass _authenticatorClass;

		private AndroidJavaClass _unityPlayerClass;

		private AndroidJavaObject _activity;

		private Action<string> _connectHandler;

		private void Awake()
		{
			// Keeps the object across scene loads, so the registered instance and its pending
			// callback stay in place.
			DontDestroyOnLoad(gameObject);
		}

		private void Start()
		{
			// Registration happens in Start, not Awake, so lookups made during other objects'
			// Awake will not find this service yet.
			CommonServiceFactory.Register<GooglePlayGamesConnection>(this);
		}

		/// <summary>
		/// Starts the connection process, invokes the handler when complete with the G+ auth code, or null if
		/// authentication failed
		/// </summary>
		/// <param name="handler">Handler.</param>
		public void Connect(Action<string> handler)
		{
			_connectHandler = handler;

			Debug.Log("GooglePlayGamesConnectionA");

			_authenticatorClass = new AndroidJavaClass("com.cymetec.diceunity.GoogleAuthenticator");
			_unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

			Debug.Log("GooglePlayGamesConnectionC");

			// The name is read here on the calling thread because the lambda below runs on a
			// background thread.
			string gameObjectName = this.gameObject.name;

			CommonServiceFactory.GetService<Cymetec.BackgroundWork>().ScheduleBackgroundWork(
				() =>
				{
					Debug.Log("GooglePlayGamesConnectionD");
					// A thread must be attached to the JVM before it makes JNI calls.
					AndroidJNI.AttachCurrentThread();

					_activity = _unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");

					_authenticator = _authenticatorClass.CallStatic<AndroidJavaObject>("build");

					_authenticator.Call("connect", _activity, gameObjectName, _clientId);

					Debug.Log("GooglePlayGamesConnectionE");
				},
				null);

			Debug.Log("GooglePlayGamesConnectionF");
		}

		public void OnGooglePlayGamesConnected(string data)
		{
			Debug.Log("GPC: OnGooglePlayGamesConnected");

			// The first action writes this value and the completion action reads it, which runs
			// after the first.
			string authCode = null;

			CommonServiceFactory.GetService<Cymetec.BackgroundWork>().ScheduleBackgroundWork(
				() =>
				{
					AndroidJNI.AttachCurrentThread();
					authCode = _authenticator.Call<string>("getAuthCode");
				},
				() =>
				{
					Debug.Log("GPC: Got Auth Code [" + authCode + "]");
					// A null auth code is passed through unchanged, and the handler stays set
					// after it fires.
					if (_connectHandler != null)
					{
						_connectHandler(authCode);
					}
				});
		}

		public void OnGooglePlayGamesConnectionFailed(string data)
		{
			Debug.Log("GPC: OnGooglePlayGamesConnectionFailed");
			if (_connectHandler != null)
			{
				// Null tells the caller that authentication failed.
				_connectHandler(null);
			}
		}
	}
}
