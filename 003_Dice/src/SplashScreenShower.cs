/*
 * Shows a sequence of splash sprites while the next scene loads additively, then destroys the
 * objects tagged SplashScreen. Start picks the phone or tablet list from the camera aspect and
 * runs the slideshow and the scene load as two independent coroutines. The load decides when the
 * splash objects go: either as soon as loading finishes or, when the asset asks to hold the last
 * screen, on SceneLoader.OnAllScenesLoaded.
 */
using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SplashScreenShower : MonoBehaviour {
    #region Serialized fields
    [SerializeField]
    private SplashScreenLists _splashScreenLists;

    [SerializeField]
    [Tooltip("The name of the next start scene (or next scene to load).")]
    private string _nextSceneName;

    [SerializeField]
    [Tooltip("The time to show each individual splash screen (in seconds).")]
    private float _timeToShowSplashScreen;

    [SerializeField]
    private Camera _splashScreenCamera;
    #endregion Serialized fields

    private bool _delayLastScreenTillLoaded;
    private Image _image;

    private void Start() {
        _image = GetComponentInChildren<Image>();

        List<Sprite> screens = null;
        if (_splashScreenLists == null) {
            Debug.LogWarning("Splashscreen asset is not attached, skipping splash screens");
        } else {
            screens = EstimateDeviceType();
            // Without a lists asset this flag stays false, so the splash objects go as soon as
            // loading finishes.
            _delayLastScreenTillLoaded = _splashScreenLists.DelayLastScreenTillLoaded;
        }
        if (screens != null && screens.Count > 0) {
            StartCoroutine(ShowSplashScreens(screens));
        }

        StartCoroutine(ChangeScene());
    }

    private List<Sprite> EstimateDeviceType() {
        float _deviceAspect = _splashScreenCamera.aspect;
        float _deltaTablet = Mathf.Abs(3.0f / 4.0f - _deviceAspect);  // 3:4 is the tablet aspect ratio
        float _deltaPhone = Mathf.Abs(9.0f / 16.0f - _deviceAspect);  // 9:16 is the phone aspect ratio

        // Picks whichever ratio the aspect is closer to, with ties going to tablet; an aspect of
        // 0.6 gives deltas of 0.15 and 0.0375, so the phone list is chosen.
        return (_deltaTablet <= _deltaPhone) ? _splashScreenLists.SplashScreensTablet : _splashScreenLists.SplashScreensPhone;
    }

    private IEnumerator ChangeScene() {
        AsyncOperation _asyncOp = SceneManager.LoadSceneAsync(_nextSceneName, LoadSceneMode.Additive);
        _asyncOp.allowSceneActivation = true;
        while (!_asyncOp.isDone) {
            yield return new WaitForSeconds(0.5f);
        }

        if (_delayLastScreenTillLoaded) {
            SceneLoader.OnAllScenesLoaded += DestroySplashScreenObjects;
        } else {
            DestroySplashScreenObjects();
        }
    }

    private IEnumerator ShowSplashScreens(List<Sprite> screens) {
        // All but the last sprite get a fixed interval each; the last one stays on screen until
        // the objects are destroyed.
        for (int i = 0; i < screens.Count - 1; i++) {
            _image.sprite = screens[i];
            Debug.Log("Showing screen " + i);
            yield return new WaitForSeconds(_timeToShowSplashScreen);
        }
        _image.sprite = screens[screens.Count - 1];

        if (!_delayLastScreenTillLoaded) {
            yield return new WaitForSeconds(_timeToShowSplashScreen);
        }
    }

    private void DestroySplashScreenObjects() {
        // Unsubscribing first means a later OnAllScenesLoaded raise does not run this again.
        SceneLoader.OnAllScenesLoaded -= DestroySplashScreenObjects;
        GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("SplashScreen");
        for (int i = 0; i < gameObjects.Length; i++) {
            Destroy(gameObjects[i]);
        }
    }
}
