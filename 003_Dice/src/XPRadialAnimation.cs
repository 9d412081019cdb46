using System.Collections;
using System.Collections.Generic;
using Dice.Client.Modules.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays an XP claim animation in which copies of random particle images burst from a chosen point
/// (the event's origin, its end point or _customPos). Each copy is launched in a random direction
/// at _speed, pulled down by a growing gravity term, and fades and spins before being destroyed.
/// TriggerDelay waits _startDelay seconds, places the reused parent object and spawns the particles
/// with staggered starts. Each particle then lives for the fixed particleLifetime.
/// </summary>
public class XPRadialAnimation : ClaimXPEventHandler
{
    private enum e_offsetType
    {
        LINE,
        CIRCLE
    }

    private enum e_animtePos
    {
        START,
        END,
        CUSTOM
    }

    [SerializeField]
    [Tooltip("This is the shape the particles will spawn in around the start position")]
    private e_offsetType _spawnShape = e_offsetType.LINE;
    [Header("Animation Settings")]
    [SerializeField] private float _animationDuration = .6f;
    [SerializeField] private float particleLifetime = 0.5f;
    [SerializeField] private uint _particlesPerSecond = 40;
    [SerializeField]
    [Tooltip("Spawn radius or line relative to the size of the particle")]
    private float _relativeSpawnSize = 2.5f;
    [SerializeField]
    [Tooltip("Where the spawn position should be either start, end or a custom position")]
    private e_animtePos _animatePos = e_animtePos.END;
    [SerializeField]
    private Vector3 _customPos = Vector3.zero;
    [SerializeField]
    private float _gravityForce = 15;

    [Header("Particle Settings")]
    [SerializeField] private List<Image> _particleImages =  new List<Image>();
    [SerializeField] private float _speed = 150f;
    private GameObject _parentObj;

    protected override void OnEventTriggered(ClaimXPEvent xpEvent)
    {
        StartCoroutine(TriggerDelay(xpEvent));
    }
    
    private IEnumerator TriggerDelay(ClaimXPEvent xpEvent)
    {
        yield return new WaitForSeconds(_startDelay);

        if (_parentObj == null)
        {
            _parentObj = new GameObject("XPAnimation");
        }
        if (!xpEvent.EndPoint.HasValue)
        {
            // Filled in from this transform even when _animatePos does not use it, so
            // EndPoint.Value can always be read.
            xpEvent.EndPoint = transform.position;
        }

        // Sets the parent's world position before parenting it to this transform. Assigning the
        // parent keeps that world position.
        switch (_animatePos)
        {
            case e_animtePos.START:
                _parentObj.transform.position = xpEvent.Origin;
                break;
            case e_animtePos.END:
                _parentObj.transform.position = xpEvent.EndPoint.Value;
                break;
            case e_animtePos.CUSTOM:
                _parentObj.transform.position = _customPos;
                break;
        }
        _parentObj.transform.parent = transform;
        if (_particleImages.Count > 0)
        {
            // Example: 0.6 seconds at 40 per second gives 24 particles, one starting every 0.025
            // seconds.
            var totalParticles = Mathf.CeilToInt(_animationDuration * _particlesPerSecond);
            for (int i = 0; i < totalParticles; ++i)
            {
                var selectedParticle = _particleImages[Random.Range(0, _particleImages.Count)];
                Vector3 random = new Vector3(Random.Range(-1f, 1), Random.Range(-1f, 1), 0);
                // Each particle gets its own flight direction from continuous random values in the
                // XY plane.
                Vector3 direction = random.normalized;

                Vector3 offset;
                if (_spawnShape == e_offsetType.CIRCLE)
                {
                    float offsetAmt = Random.Range(0f, _relativeSpawnSize);
                    Vector3 randomDir = new Vector3(Random.Range(-1, 1), Random.Range(-1, 1), 0).normalized;
                    offset = randomDir * offsetAmt * selectedParticle.rectTransform.rect.width;
                }
                else
                {
                    float offsetAmt = Random.Range(0f, _relativeSpawnSize);
                    Vector3 randomDir = new Vector3(Random.Range(-1, 1), 0, 0).normalized;
                    offset = randomDir * offsetAmt * selectedParticle.rectTransform.rect.width;
                }
                
                // Spawned around the parent's position, not the event's origin, so the _animatePos
                // choice decides where the burst starts.
                var partClone = Instantiate(selectedParticle.gameObject, _parentObj.transform.position + offset, Quaternion.identity);
                partClone.transform.SetParent(_parentObj.transform);
                partClone.transform.localScale = Vector3.one;
                var imageClone = partClone.GetComponent<Image>();
                imageClone.gameObject.SetActive(false);

                StartCoroutine(AnimateParticle(imageClone, i * _animationDuration / totalParticles, xpEvent, direction, offset));
            }
        }
    }

    private IEnumerator AnimateParticle(Image imageClone, float delay, ClaimXPEvent xpEvent, Vector3 direction, Vector3 diagonalOffset)
    {
        yield return new WaitForSeconds(delay);
        imageClone.gameObject.SetActive(true);

        var targetRotation = imageClone.transform.rotation * Quaternion.Euler(0, 0, Random.Range(180f, 360f));
        var animationTimer = 0f;

        var initialRotation = imageClone.transform.rotation;
        var initialAlpha = imageClone.color.a;
        while (animationTimer <= 1)
        {
            // The fixed particleLifetime sets the duration. Example: 0.5 makes the timer reach 1
            // after half a second.
            animationTimer += Time.deltaTime / particleLifetime;

            var tempColor = imageClone.color;
            tempColor.a = Mathf.SmoothStep(initialAlpha, 0.3f, animationTimer);
            imageClone.color = tempColor;
            
            // Each frame adds direction * _speed * deltaTime and subtracts _gravityForce * t² / 2,
            // where t is the normalized timer. Example: with gravity 15 at t = 0.5, that frame's
            // drop is 15 * 0.25 / 2 = 1.875 units.
            var currentPosition = imageClone.transform.position + (direction * _speed * Time.deltaTime) - (new Vector3(0, _gravityForce, 0) * (animationTimer * animationTimer) / 2);
            var currentRotation = Quaternion.Lerp(initialRotation, targetRotation, animationTimer);
            imageClone.transform.position = currentPosition;
            imageClone.transform.rotation = currentRotation;
            yield return new WaitForEndOfFrame();
        }

        Destroy(imageClone.gameObject);
    }
}
