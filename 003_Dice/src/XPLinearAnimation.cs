using System.Collections;
using System.Collections.Generic;
using Dice.Client.Modules.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays an XP claim animation in which copies of random particle images fly in a straight line
/// from the event's origin to its end point. TriggerDelay waits _startDelay seconds and sets the
/// particle lifetime from distance over speed. It then spawns the particles under a reused parent
/// object, and each one runs its own AnimateParticle coroutine with a staggered start.
/// </summary>
public class XPLinearAnimation : ClaimXPEventHandler
{
    private enum e_offsetType
    {
        LINE,
        CIRCLE
    }

    [Header("Animtion Settings")]
    [SerializeField] private float _animationDuration = 0.6f;
    [SerializeField] private uint _particlesPerSecond = 60;
    [Tooltip("This is the shape the particles will spawn in around the start position")]
    [SerializeField] private e_offsetType _spawnShape = e_offsetType.CIRCLE;
    [Tooltip("Spawn radius or line relative to the size of the particle")]
    [SerializeField] private float _relativeSpawnSize = 0.8f;

    [Header("Particle Settings")]
    [SerializeField] private List<Image> _particleImages =  new List<Image>();
    [SerializeField] private float _speed = 750f;
    private GameObject _parentObj;
    /// <summary>
    /// Read every frame by AnimateParticle, so a later event's value also applies to particles
    /// still in flight.
    /// </summary>
    private float _particleLifetime;

    protected override void OnEventTriggered(ClaimXPEvent xpEvent)
    {
        StartCoroutine(TriggerDelay(xpEvent));
    }

    private IEnumerator TriggerDelay(ClaimXPEvent xpEvent)
    {
        yield return new WaitForSeconds(_startDelay);
        if (!xpEvent.EndPoint.HasValue)
        {
            // Written back onto the event object so the end point is available later as
            // EndPoint.Value.
            xpEvent.EndPoint = transform.position;
        }

        Vector3 distance = xpEvent.EndPoint.Value - xpEvent.Origin;
        Vector3 direction = distance.normalized;
        // Example: a distance of 300 at speed 750 gives a flight of 0.4 seconds.
        _particleLifetime = distance.magnitude / _speed;

        if (_parentObj == null)
        {
            _parentObj = new GameObject("XPAnimation");
        }
        _parentObj.transform.position = xpEvent.Origin;
        _parentObj.transform.rotation = Quaternion.Euler(direction);
        _parentObj.transform.parent = transform;
        if (_particleImages.Count > 0)
        {
            // Example: 0.6 seconds at 60 per second gives 36 particles.
            var totalParticles = Mathf.CeilToInt(_animationDuration * _particlesPerSecond);
            for (int i = 0; i < totalParticles; ++i)
            {
                var selectedParticle = _particleImages[Random.Range(0, _particleImages.Count)];
                Vector3 offset;
                if (_spawnShape == e_offsetType.LINE)
                {
                    // The line runs perpendicular to the flight direction in the XY plane, and its
                    // offset ranges over plus or minus _relativeSpawnSize particle widths.
                    Vector3 perpD = (new Vector3(-direction.y, direction.x) / direction.magnitude).normalized;
                    float offsetDir = Random.Range(-_relativeSpawnSize, _relativeSpawnSize);
                    offset = perpD * offsetDir * selectedParticle.rectTransform.rect.width;
                }
                else
                {
                    float offsetAmt = Random.Range(0f, _relativeSpawnSize);
                    Vector3 random = new Vector3(Random.Range(-1, 1), Random.Range(-1, 1), 0);
                    Vector3 randomDir = random.normalized;
                    offset = randomDir * offsetAmt * selectedParticle.rectTransform.rect.width;
                }
                
                var partClone = Instantiate(selectedParticle.gameObject, xpEvent.Origin + offset, Quaternion.identity);
                partClone.transform.SetParent(_parentObj.transform);
                partClone.transform.localScale = Vector3.one;
                var imageClone = partClone.GetComponent<Image>();
                // Kept hidden until its start delay has passed.
                imageClone.gameObject.SetActive(false);

                // Staggered start: with 36 particles over 0.6 seconds, particle 10 starts after 10
                // * 0.6 / 36 ≈ 0.167 seconds.
                StartCoroutine(AnimateParticle(imageClone, i * _animationDuration / totalParticles, xpEvent, offset));
            }
        }
    }

    private IEnumerator AnimateParticle(Image imageClone, float delay, ClaimXPEvent xpEvent, Vector3 diagonalOffset)
    {
        yield return new WaitForSeconds(delay);
        imageClone.gameObject.SetActive(true);

        // The target keeps the same offset, so the particles land with the spread they started
        // with.
        var targetPosition = xpEvent.EndPoint.Value + diagonalOffset;
        // Adds a random extra spin of 180 to 360 degrees around Z over the flight.
        var targetRotation = imageClone.transform.rotation * Quaternion.Euler(0, 0, Random.Range(180f, 360f));
        var animationTimer = 0f;

        var initialPosition = imageClone.transform.position;
        var initialRotation = imageClone.transform.rotation;
        var initialAlpha = imageClone.color.a;
        // The timer goes from 0 to 1 over _particleLifetime seconds while alpha eases to 0.3. The
        // particle is destroyed once the timer passes 1.
        while (animationTimer <= 1)
        {
            animationTimer += Time.deltaTime / _particleLifetime;

            var tempColor = imageClone.color;
            tempColor.a = Mathf.SmoothStep(initialAlpha, 0.3f, animationTimer);
            imageClone.color = tempColor;

            var currentPosition = Vector3.Lerp(initialPosition, targetPosition, animationTimer);
            var currentRotation = Quaternion.Lerp(initialRotation, targetRotation, animationTimer);
            imageClone.transform.position = currentPosition;
            imageClone.transform.rotation = currentRotation;
            yield return new WaitForEndOfFrame();
        }

        Destroy(imageClone.gameObject);
    }
}
