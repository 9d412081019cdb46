/*
 * Provides do-nothing implementations of IActivator and IMojoApplication. The activator ignores
 * registrations and Init does nothing. Every service property returns a new stub object on each
 * read, so two reads never give the same instance.
 */
using System;
using UnityEngine;

namespace RentaFen
{
	public class StubActivator : IActivator
	{
		public void RegisterViewModel (ViewModel vc)
		{
		}
		public void UnregisterViewModel (ViewModel vc)
		{
		}
	}
	
	public class StubMojoApplication : IMojoApplication
	{
		public void Init()
		{
		}
		
		public IActivator Activator
		{
			get {
				return new StubActivator();
			}
		}
		
		public IToaster Toaster
		{
			get {
				return new StubToaster();
			}
		}
		
		public ISegueManager SegueManager
		{
			get {
				return new StubSegueManager();
			}
		}
		
		public IMojoInput Input
		{
			get {
				return new StubMojoInput();
			}
		}

		/// <summary>
		/// The application is gone, so the routine is not run.
		/// </summary>
		public Coroutine StartCoroutine(System.Collections.IEnumerator routine)
		{
			return null;
		}
	}
}
