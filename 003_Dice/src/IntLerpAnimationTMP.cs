/*
 * Behaves like the Text-based counter but writes to a TextMeshProUGUI. The bound integer is shown
 * with inactiveString during the initial delay. Then the shown number moves from its start value
 * to the target over transitionTime along animationCurve. Disabling the component stops the count,
 * and enabling it restarts the count.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using RentaFen;

[RequireComponent(typeof(TextMeshProUGUI))]
public class IntLerpAnimationTMP : PropertyBinding {

	public float transitionTime = 1.0f;
	public float initialTransitionDelay = 1.5f;
	public int startingNumber;
	public AnimationCurve animationCurve;
	public bool alwaysStartFromStartingNumber = true;
	public string inactiveString = "???"; 

	/// <summary>
	/// Holds a value only when a non-null primitive was received; otherwise nothing is animated.
	/// </summary>
	private int? _targetNumber;
	private int _currentNumber;
	private TextMeshProUGUI _text;

	protected void Awake()
	{
		_text = GetComponent< TextMeshProUGUI >();
	}

	protected override void ReceiveValue(object data)
	{
		base.ReceiveValue(data);
		if(data != null && data.GetType().IsPrimitive) {
			_targetNumber = (int)data;
		}
		else {
			_targetNumber = null;
		}
		Refresh();
	}

	protected void OnEnable()
	{
		Refresh();
	}

	protected void OnDisable()
	{
		StopAllCoroutines();
	}

	void Refresh() {
		_text.text = inactiveString;
        // When the field is false, a new value animates on from the last completed number instead
        // of from startingNumber.
        if (alwaysStartFromStartingNumber && _currentNumber != startingNumber)
        {
            _currentNumber = startingNumber;
        }
        // Coroutines cannot run on an inactive object, so the count waits until OnEnable calls
        // Refresh again.
        if (!gameObject.activeInHierarchy || !_targetNumber.HasValue)
        {
            return;
        }
        StopAllCoroutines();
		StartCoroutine(LerpRoutine());
	}

    IEnumerator LerpRoutine() {
		// Captured before the delay, so the animation's start does not change even if
		// _currentNumber changes meanwhile.
		int startingNumber = _currentNumber;
		yield return new WaitForSeconds (initialTransitionDelay);
		float elapsedTime = 0;
		while (elapsedTime <= transitionTime) {
			// The curve's output picks the point between start and target. For example, 20 to 80
			// with an output of 0.25 shows 35.
			_text.text = Mathf.RoundToInt(Mathf.Lerp(startingNumber, _targetNumber.Value, animationCurve.Evaluate(elapsedTime / transitionTime))).ToString();
			elapsedTime += Time.deltaTime;
			yield return null;
		}
		// Stored only on completion, so an interrupted count leaves _currentNumber at its earlier
		// value.
		_currentNumber = _targetNumber.Value;
		_text.text = _currentNumber.ToString();

	}
}
