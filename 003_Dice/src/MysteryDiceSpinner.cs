/*
 * Lets the player spin a die rigidbody by swiping. Each frame, horizontal movement of the first
 * touch becomes a velocity-change torque about the local down axis, scaled by a DPI-based factor.
 * On release, angular drag drops. If the spin is fast enough, the animator is triggered and the
 * material blends from its starting values to white over _blastDuration, and input is locked. A
 * MysteryDiceRevealAnimationCompleteEvent calls Reset, which restores rotation, material and zero
 * scale, re-enables input and raises MisteryDiceRevealAnimationReadyForRemovalEvent.
 */
using System.Collections;
using UnityEngine;
using TorneVik.Client.Services;

public class MysteryDiceSpinner : MonoBehaviour
{
	#region Variables

	[SerializeField]
	private float _moveDrag;
	[SerializeField]
	private Rigidbody _affectedRigidbody;
	[SerializeField]
	[Header ("Animation Values")]
	private Animator _affectedAnimator;
	[SerializeField]
	private MeshRenderer _affectedMeshRenderer;
	[SerializeField]
	private float _blastStartDelay;

	private Material _material;
	private Color _initialColor;
	private Color _initialRimColor;
	private float _initialRimPower;
	private float _initialRimChoke;
	private float _initialAffectBlack;
	private Quaternion _initialRotation;
	private bool _allowInteraction;
	private float _previousPos;

	#region Constants
	[Header ("Physics")]
	[SerializeField]
	private float _forceMultiplier = 1.1f;
	[SerializeField]
	private float _idleDrag = 8.0f;
	[SerializeField]
	private float _releaseDrag = 0.05f;
	[SerializeField]
	private float _maxAngularVelocity = 7.0f;
	/// <summary>
	/// With the defaults, Start computes _dpiFactor as dpi × -1/640 + 0.9. At 320 dpi this gives
	/// 0.4, at 160 dpi 0.65, and at 576 dpi it reaches 0. Screen.dpi is 0 when unknown, which gives
	/// 0.9.
	/// </summary>
	[SerializeField]
	private float _dpiScale = -1.0f / 640.0f;
	[SerializeField]
	private float _dpiOffset = 0.9f;
	private float _dpiFactor = 1.0f;

	[Range(0.01f, 1.0f)]
	[Header ("Trigger")]
	[SerializeField]
	private float _minimumExitVelocity = 0.75f; // Percentage of max angular velocity required for release to trigger effect

	[SerializeField]
	private float _blastDuration = 0.5f;
	private readonly Color _finalColor = Color.white;
	private readonly Color _finalRimColor = Color.white;
	private const float _finalRimPower = 0.001f;
	private const float _finalRimChoke = 1.0f;
	private const float _finalAffectBlack = 1.0f;
	private readonly int _blastTrigger = Animator.StringToHash ("ShowFlippingDice");
	#endregion

	#endregion

	public void Reset()
	{
		_affectedRigidbody.angularVelocity = Vector3.zero;
        _affectedRigidbody.rotation = _initialRotation;
		_allowInteraction = true;
		// SetInitialValues also sets the mesh scale to zero, so the die is hidden again after a
		// reset.
		SetInitialValues ();
		DomainEvents.Raise (new MisteryDiceRevealAnimationReadyForRemovalEvent ());
	}

	#region Private Methods

	IEnumerator DispatchReadyForRemoval()
	{
		yield return 0;

	}

	private void Start()
	{
		_affectedRigidbody.maxAngularVelocity = _maxAngularVelocity;
		_initialRotation = _affectedRigidbody.rotation;
		// Renderer.material gives this renderer its own material instance, so the blend affects
		// only this die.
		_material = _affectedMeshRenderer.material;
		_initialColor = _material.GetColor("_Color");
		_initialRimColor = _material.GetColor("_RimColor");
		_initialRimPower = _material.GetFloat("_RimPower");
		_initialRimChoke = _material.GetFloat("_RimChoke");
		_initialAffectBlack = _material.GetFloat("_AffectBlack");
		_allowInteraction = true;
		_dpiFactor = _dpiScale * Screen.dpi + _dpiOffset;
        SetDiceMeshScale(0);
		// The reveal-complete event is what returns the spinner to its interactive state after a
		// blast.
		DomainEvents.RegisterDomainEventHandler<MysteryDiceRevealAnimationCompleteEvent> ((MysteryDiceRevealAnimationCompleteEvent evt) => { 
            Reset();
        });
	}

	private void Update()
	{
		if (!_allowInteraction)
			return;

		// Only the first touch is read, and other touches are ignored.
		if (Input.touchCount > 0)
		{
			var touch = Input.GetTouch (0);
			switch (touch.phase)
			{
			case TouchPhase.Began:
				Init (touch.position);
				break;
			case TouchPhase.Moved:
			case TouchPhase.Stationary:
				Process (touch.position);
				break;
			case TouchPhase.Ended:
			case TouchPhase.Canceled:
				Release ();
				break;
			}
		}
	}

	private void Init (Vector2 pos )
	{
		_previousPos = pos.x;
		// Each new touch puts the material and scale back to their starting state.
		SetInitialValues();
	}

	private void Release()
	{
		_affectedRigidbody.angularDrag = _releaseDrag;
		// For example, with a maximum of 7, a spin of 5.6 gives a ratio of 0.8, which is at least
		// 0.75, so the blast starts. A spin of 5 gives about 0.71, so it does not.
		if (_affectedRigidbody.angularVelocity.magnitude / _affectedRigidbody.maxAngularVelocity >= _minimumExitVelocity)
		{
			StartCoroutine (Blast());
		}
	}

	private void Process( Vector2 pos )
	{
		// Force is this frame's finger movement in pixels. A stationary finger gives 0, which
		// applies _idleDrag and brakes the spin.
		float force = pos.x - _previousPos;
		_previousPos = pos.x;

		force *= _dpiFactor;

		if (Mathf.Approximately (force, 0))
		{
			_affectedRigidbody.angularDrag = _idleDrag;
		}
		else
		{
			_affectedRigidbody.angularDrag = _moveDrag;
			// VelocityChange ignores mass. The sign of the force, and so of _dpiFactor, sets the
			// spin direction.
			_affectedRigidbody.AddRelativeTorque(Vector3.down * (force * _forceMultiplier), ForceMode.VelocityChange);
		}
	}

	private IEnumerator Blast()
	{
		// Input stays locked until Reset, so touches cannot restart the die during the blast.
		_allowInteraction = false;
		_affectedAnimator.SetTrigger(_blastTrigger);
		yield return new WaitForSeconds (_blastStartDelay);
		float blastTime = 0.0f;
		while(blastTime < _blastDuration)
		{
			SetValues (blastTime / _blastDuration);
			blastTime += Time.deltaTime;
			yield return null;
		}
		// The loop can end below t = 1, so the final values are written explicitly.
		SetFinalValues ();
	}

	private void SetValues( float t )
	{
		// SmoothStep eases both ends. A t of 0.5 stays 0.5, while 0.25 becomes 0.15625.
		t = Mathf.SmoothStep(0.0f, 1.0f, Mathf.Clamp01(t));
		_material.SetColor("_Color", Color.Lerp(_initialColor, _finalColor, t));
		_material.SetColor("_RimColor", Color.Lerp(_initialRimColor, _finalRimColor, t));
		_material.SetFloat("_RimPower", Mathf.Lerp(_initialRimPower, _finalRimPower, t));
		_material.SetFloat("_RimChoke", Mathf.Lerp(_initialRimChoke, _finalRimChoke, t));
		_material.SetFloat("_AffectBlack", Mathf.Lerp(_initialAffectBlack, _finalAffectBlack, t));
	}

	private void SetInitialValues()
	{
		SetValues (0.0f);
        SetDiceMeshScale(0.0f);
	}

	private void SetFinalValues()
	{
		SetValues (1.0f);
	}

    private void SetDiceMeshScale(float f)
    {
        _affectedMeshRenderer.transform.localScale = new Vector3(f, f, f);
    }

	#endregion
}
