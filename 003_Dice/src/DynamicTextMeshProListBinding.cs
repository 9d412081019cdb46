using System.Collections;
using System.Collections.Generic;
using RentaFen;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class DynamicTextMeshProListBinding : PropertyBinding
{
  [SerializeField] protected float _timeBetweenFade = 6;
  [SerializeField] protected float _fadeDuration = 1;
  protected float _timer = 0;
  protected TextMeshProUGUI _text;
  protected IEnumerator<string> _stringCollection;
  protected int _collectionSize = 0;

  protected override void Start()
  {
    // Fetched before base.Start so ReceiveValue already has the label to write to.
    _text = GetComponent<TextMeshProUGUI>();
    base.Start();
  }

  protected override void ReceiveValue(object val)
  {
    if (val is IEnumerable<string>)
    {
      IEnumerable<string> strings = val as IEnumerable<string>;
      // Count is taken before enumeration starts so Update can skip fading for zero or one string.
      _collectionSize = strings.NullSafeCount();
      _stringCollection = strings.GetEnumerator();
      if (_text != null && _stringCollection != null && _stringCollection.MoveNext())
      {
        _text.text = _stringCollection.Current;
      }
    }
  }

  protected virtual void Update()
  {
    _timer += Time.deltaTime;
    if (_timer >= _timeBetweenFade)
    {
      _timer = 0;
      // Only cycle when there are at least two strings and the object is active, since
      // StartCoroutine fails on an inactive object.
      if (gameObject.activeInHierarchy && _collectionSize > 1)
      {
        StartCoroutine(FadeAndChange());
      }
    }
  }
  
  protected IEnumerator FadeAndChange()
  {
    float transitionTimer = 0f; // Timer for this transition

    // Fade out to 0 alpha
    while (transitionTimer <= 1f)
    {
      // Each half of the fade takes half of _fadeDuration; with the default 1 second, alpha falls
      // over 0.5s and rises over 0.5s.
      transitionTimer += Time.deltaTime / (_fadeDuration * 0.5f);

      if (_text != null)
      {
        Color tempColor = _text.color;
        tempColor.a = Mathf.Lerp(1f, 0f, transitionTimer); // Assign transitioning alpha
        _text.color = tempColor; // Assign alpha to the text to fade it out
      }

      yield return new WaitForEndOfFrame();
    }

    // Switch to the next string
    if (_text != null && _stringCollection != null)
    {
      if (!_stringCollection.MoveNext())
      {
        // Enumerator ran out, so rewind to the first string; Reset can throw on enumerators that
        // do not support it, such as iterator blocks.
        _stringCollection.Reset();
        _stringCollection.MoveNext();
      }
      _text.text = _stringCollection.Current;
    }

    transitionTimer = 0f; // Reset timer so we can use it for transition back in

    // Fade back in to 1 alpha
    while (transitionTimer <= 1f)
    {
      transitionTimer += Time.deltaTime / (_fadeDuration * 0.5f);

      if (_text != null)
      {
        Color tempColor = _text.color;
        tempColor.a = Mathf.Lerp(0f, 1f, transitionTimer); // Assign transitioning alpha
        _text.color = tempColor; // Assign alpha to the text to fade it back in
      }

      yield return new WaitForEndOfFrame();
    }
  }
}
