/*
 * Moves a cloud transform vertically between a visible and a hidden local height, following the
 * WeeklyChallengeLobbyView slider. It subscribes in Start and unsubscribes in OnDestroy. Each
 * slider value is clamped to the min to max range, mapped to a 0 to 1 visibility, and that
 * visibility picks the height.
 */
using UnityEngine;
using TorneVik.Common;

public class StickyCloudParallaxEffect : MonoBehaviour
{
    [SerializeField] private Transform _parallaxTransform;

    [SerializeField] private Transform _cloudVisiblePosition;
    [SerializeField] private Transform _cloudHiddenPosition;

    [SerializeField]
    [Tooltip(
        "At what map position should the entire StickyClouds be shown?  Valid values are between 0 (bottom) and 1 (top) and more than MinShowCloudsSliderPosition")]
    private float _maxShowCloudsSliderPosition;

    [Tooltip(
         "At what map position should the entire StickyClouds be hidden?  Valid values are between 0 (bottom) and 1 (top) and less than MaxShowCloudsSliderPosition")]
    [SerializeField] private float _minShowCloudsSliderPosition;

    private float _normalizedSliderDifference;

    private void Start()
    {
        // Width of the slider range used to normalize visibility.
        _normalizedSliderDifference = Mathf.Abs(_maxShowCloudsSliderPosition - _minShowCloudsSliderPosition);
        var weeklyChallengeLobbyViewModel = CommonServiceFactory.GetService<Views>().WeeklyChallengeLobbyView;
        // The handler is added here and removed in OnDestroy.
        weeklyChallengeLobbyViewModel.OnSliderValueChangedCallback += ApplyParallaxEffect;
    }

    private void OnDestroy()
    {
        CommonServiceFactory.GetService<Views>().WeeklyChallengeLobbyView.OnSliderValueChangedCallback -= ApplyParallaxEffect;
    }

    private void ApplyParallaxEffect(float normalizedVerticalPosition)
    {
        normalizedVerticalPosition = Mathf.Clamp(normalizedVerticalPosition, _minShowCloudsSliderPosition,
            _maxShowCloudsSliderPosition);

        var sliderPositionDifferenceFromBottom = normalizedVerticalPosition - _minShowCloudsSliderPosition;
        // Example: min 0.2, max 0.6 and slider 0.5 give 0.3 / 0.4 = 0.75. A slider value of 0.9
        // clamps to 0.6, which gives 1.
        var percentageVisiblity = sliderPositionDifferenceFromBottom/_normalizedSliderDifference;
        SetCloudVisibility(percentageVisiblity);
    }

    private void SetCloudVisibility(float percentageVisiblity)
    {
        float heightMin = _cloudVisiblePosition.localPosition.y;
        float heightMax = _cloudHiddenPosition.localPosition.y;

        // reverse the lerp because '1' is mapped to the lower amt in this example and the ranges within the lerp don't correspond to this script's inputs/outputs
        float height = Mathf.Lerp(heightMin, heightMax, 1 - percentageVisiblity);
        // Keeps x and sets y. The two-argument Vector3 constructor sets z to 0.
        _parallaxTransform.localPosition = new Vector3(_parallaxTransform.localPosition.x, height);
    }
}
