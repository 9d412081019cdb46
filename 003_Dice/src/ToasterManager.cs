/*
 * Queues toasts and shows them one at a time in a single view, made from the CustomToast resource
 * and placed under the object tagged Toasts. Enqueue starts the cycle when nothing is showing. A
 * toast stays for five seconds or until it is dismissed, then transitions out, and the next toast
 * is taken from the queue into the same view. When the queue is empty, the view is destroyed and
 * showing stops. A scratcher toast is also enqueued whenever the Scratchers inventory quantity
 * does not fall.
 */
using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

[RegisteredSingleton]
public class ToasterManager : MonoBehaviour
{
	private Queue<Toast> toasts;
	private GameObject _toastPrefab;
	private AchievementToastViewModel _activeToast;
	/// <summary>
	/// The time in seconds that TimedExpire waits before it dismisses a toast.
	/// </summary>
	private static int _toastTime = 5;
	private Coroutine _dismissCoroutine;
	private bool _showing;
	private Toast _currentToast;

	public Toast CurrentToast { get { return _currentToast; } }

	void Start()
	{
		toasts = new Queue<Toast>();

		CommonServiceFactory.Register(this);

		_toastPrefab = Resources.Load<GameObject>("CustomToast");
		ToastGameObject = GameObject.FindGameObjectWithTag("Toasts");

		DomainEvents.RegisterDomainEventHandler<InventoryItemUpdatedEvent>(evt =>
		{
			// Decreases are ignored. An unchanged quantity passes this check, so a Scratchers
			// event with no change enqueues a toast for 0.
			if (evt.InventoryItem.Quantity < evt.PreviousQuantity)
			{
				return;
			}

			if (evt.InventoryItem.CommodityKey == "Scratchers")
			{
				Enqueue(new ScratcherToast(evt.InventoryItem.Quantity - evt.PreviousQuantity));
			}
		});
	}

    public GameObject ToastGameObject { get; set; }

    public void Enqueue(params Toast[] toasts)
	{
		for (int i = 0; i < toasts.Length; i++)
		{
			this.toasts.Enqueue(toasts[i]);
		}

		// While a toast is showing, new toasts wait in the queue until the next Dismiss calls
		// Next.
		if (!_showing) Next();
	}

	public void Enqueue(List<Toast> toasts)
	{
		foreach (var ret in toasts)
		{
			this.toasts.Enqueue(ret);
		}

		if (!_showing) Next();
	}

	private void Next()
	{
		// The flag is set before choosing, so an Enqueue made during this call does not start a
		// second cycle.
		_showing = true;
		Toast current = _currentToast;
		// No current toast and a queued toast calls First. A current toast and a queued toast
		// calls Next(next). An empty queue calls Last, which tears down the view.
		Toast next = toasts.Count > 0 ? toasts.Dequeue() : null;

		if (current == null && next != null)
		{
			First(next);
		}
		else if (current != null && next != null)
		{
			Next(next);
		}
		else if (next == null)
		{
			Last();
		}
	}

	private void Next(Toast next)
	{
		_currentToast = next;

		if (_activeToast == null)
		{
			var obj = GameObject.Instantiate(_toastPrefab) as GameObject;
			// Assigning transform.parent keeps the world position, unlike the SetParent(...,
			// false) call in First. No Transition call is made here after the view is created.
			obj.transform.parent = ToastGameObject.transform;

			_activeToast = obj.GetComponent<AchievementToastViewModel>();
			
			StartCoroutine(TimedExpire());
		}
		else
		{
			_activeToast.Transition(null);
			StartCoroutine(TimedExpire());
		}
	}

	private void First(Toast next)
	{
		_currentToast = next;

		if (_activeToast == null)
		{
			var obj = GameObject.Instantiate(_toastPrefab) as GameObject;
			obj.transform.SetParent(ToastGameObject.transform, false);

			_activeToast = obj.GetComponent<AchievementToastViewModel>();
			_activeToast.Transition(null);
			StartCoroutine(TimedExpire());
		}
		else
		{
			_activeToast.Transition(null);
			StartCoroutine(TimedExpire());
		}
	}

	private void Last()
	{
		if (_activeToast != null)
		{
			Destroy(_activeToast.gameObject);
		}
		_currentToast = null;
		_activeToast = null;
		_showing = false;
	}

	public IEnumerator TimedExpire()
	{
		yield return new WaitForSeconds(_toastTime);
		// Stored so that a later Dismiss can stop this coroutine before it runs itself.
		_dismissCoroutine = StartCoroutine(Dismiss());
	}

	public void DismissToast()
	{
		StartCoroutine(Dismiss());
	}

	private IEnumerator Dismiss()
	{
		if (_dismissCoroutine != null)
		{
			StopCoroutine(_dismissCoroutine);
		}

		_dismissCoroutine = null;

		if (_activeToast != null)
		{
			_activeToast.TransitionOut();

			// Waits frame by frame until the view finishes transitioning out or is destroyed.
			while (_activeToast != null && _activeToast.IsTransitioning)
			{
				yield return null;
			}
		}
		// Shows the next queued toast or, when the queue is empty, destroys the view.
		Next();
	}
}
