/*
 * View-model plumbing for a UI layer. It has interfaces for registering view models, binding,
 * app-wide services, pointer input, transitions, toasts and listener callbacks, plus enums for
 * animations and edges.
 */
namespace RentaFen {
	using System;
	using UnityEngine;

	public enum AnimationDirection {
		In,
		Out,
	}
}
namespace RentaFen {
	using System;
	using UnityEngine;

	/// <summary>
	/// Explicit values 0 to 12 keep each animation's number fixed if members are moved.
	/// </summary>
	public enum Animations {
		Fold = 0,
		Flip = 1,
		Bounce = 2,
		Fade = 3,
		Pop = 4,
		Screech = 5,
		Swing = 6,
		Shake = 7,
		Stretch = 8,
		Wipe = 9,
		Slide = 10,
		Animator = 11,
		LayoutHeight = 12,
	}
}
namespace RentaFen {
	using System;
	using UnityEngine;

	public interface IActivator {
		void RegisterViewModel(ViewModel vc);
		void UnregisterViewModel(ViewModel vc);
	}
}
namespace RentaFen {
	using System;
	using UnityEngine;

	public interface IBinding {
		/// <summary>
		/// seekOnly defaults to false through default(Boolean).
		/// </summary>
		ViewModel Bind(Boolean seekOnly = default(Boolean));
	}
}
namespace RentaFen {
	using System;
	using UnityEngine;

	/// <summary>
	/// App-wide services are exposed as read-only properties; StartCoroutine has Unity's
	/// MonoBehaviour shape, taking an IEnumerator and returning a Coroutine.
	/// </summary>
	public interface IMojoApplication {
		IActivator Activator {
			get;
		}
		IToaster Toaster {
			get;
		}
		ISegueManager SegueManager {
			get;
		}
		IMojoInput Input {
			get;
		}
		void Init();
		Coroutine StartCoroutine(System.Collections.IEnumerator routine);
	}
}
namespace RentaFen {
	using System;
	using UnityEngine;

	public interface IMojoInput {
		Boolean IsPointerDown {
			get;
		}
		Vector2 PointerPos {
			get;
		}
	}
}
namespace RentaFen {
	using System;
	using UnityEngine;

	public interface ISegueManager {
		void Segue(Segue segue, ViewModel from, ViewModel to, Boolean reverseEdge);
	}
}
namespace RentaFen {
	using System;
	using UnityEngine;

	public interface IToaster {
		void ShowToast(String text);
	}
}
namespace RentaFen {
	using System;

	/// <summary>
	/// data defaults to null on the first two callbacks, while OnRaisePropertyChanged always
	/// requires its newValue.
	/// </summary>
	public interface IViewModelListener {
		void OnRaiseMessageToChildViewModels(String methodName, Object data = null);
		void OnRaiseTrigger(String bindingTag, Object data = null);
		void OnRaisePropertyChanged(String propertyName, Object newValue);
	}
}
namespace RentaFen {
	using System;
	using UnityEngine;

	public enum TransitionEdge {
		Top,
		Bottom,
		Left,
		Right,
	}
}
