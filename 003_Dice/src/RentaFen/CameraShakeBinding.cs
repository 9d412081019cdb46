/*
 * Each trigger switches the root canvas, taken from RootCanvasInfoService, to world space and
 * wobbles it around its x and y axes with Perlin noise for _duration seconds, then restores its
 * rotation. A new trigger stops the running shake and starts another. _shakeRunning keeps the
 * rotation and render mode captured by the first shake, so a restart mid-shake does not save the
 * tilted rotation as the rest pose. The render mode is put back only when _restoreRenderMode is
 * set.
 */
using System.Collections;
using System.Collections.Generic;
using TorneVik.Common;
using UnityEngine;

namespace RentaFen
{
    public class CameraShakeBinding : TriggerBinding
    {
        [SerializeField]
        float _duration = 3.0f;
        [SerializeField]
        float _perlinSpeed = 1.0f;
        [SerializeField]
        float _maxRotation = 50.0f;

        [SerializeField]
        bool _restoreRenderMode = false;

        Coroutine _shake;
        /// <summary>
        /// Set when the originals are captured and cleared only when a shake runs to its end; a
        /// stopped coroutine leaves it true.
        /// </summary>
        bool _shakeRunning;
        RenderMode _origRenderMode;
        Vector3 _origEulers;

        protected override void OnTriggerRaised(object data)
        {
            if (_shake != null)
            {
                StopCoroutine(_shake);
            }
            _shake = StartCoroutine(Shake());
        }

        IEnumerator Shake()
        {
            var rootCanvas = CommonServiceFactory.GetService<RootCanvasInfoService>().RootCanvas;
            if (!_shakeRunning)
            {
                _origRenderMode = rootCanvas.renderMode;
            }
            var origRenderMode = _origRenderMode;
            // Set on every shake, including restarts.
            rootCanvas.renderMode = RenderMode.WorldSpace;
            var canvasTransform = rootCanvas.transform;
            if (!_shakeRunning)
            {
                _origEulers = canvasTransform.eulerAngles;
                _shakeRunning = true;
            }
            var origEulers = _origEulers;
            var currentEulers = origEulers;

            var startTime = Time.time;
            // A random starting point in the noise, so successive shakes differ.
            Vector2 perlin = new Vector2(Random.value, Random.value);
            while (Time.time < startTime + _duration)
            {
                var t = (Time.time - startTime) / _duration;
                var intensity = 0.0f;
                // Intensity ramps up and back down: t = 0.25 gives 0.5, t = 0.5 gives 1, and t =
                // 0.75 gives 0.5.
                if (t < 0.5f)
                {
                    intensity = t / 0.5f;
                }
                else
                {
                    intensity = 1.0f - (t - 0.5f) / 0.5f;
                }
                // Noise near 0..1 is mapped to about -1..1. Example: noise 0.7, intensity 1 and
                // _maxRotation 50 give +20 degrees. The y axis samples 0.25 further along, so the
                // two axes move differently.
                currentEulers.x = origEulers.x + intensity * _maxRotation * (Mathf.PerlinNoise(perlin.x, perlin.y) - 0.5f) * 2.0f;
                currentEulers.y = origEulers.y + intensity * _maxRotation * (Mathf.PerlinNoise(perlin.x, perlin.y + 0.25f) - 0.5f) * 2.0f;
                canvasTransform.eulerAngles = currentEulers;
                // Speed sets how fast the noise changes, which is how fast the canvas wobbles.
                perlin.x += Time.deltaTime * _perlinSpeed;
                perlin.y += Time.deltaTime * _perlinSpeed;
                yield return null;
            }
            // Puts back the exact saved rotation, since the last frame was still tilted.
            canvasTransform.eulerAngles = origEulers;
            _shakeRunning = false;
            _shake = null;
            if (_restoreRenderMode)
            {
                // Uses the local copy taken at the start of this run.
                rootCanvas.renderMode = origRenderMode;
            }
        }
    }
}
