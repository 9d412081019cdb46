/*
 * Swaps this card icon's background and foreground sprites between play and pass versions. In
 * Start, the required ChangeAlphaWithDragDistance gets the PlayButtonTransform and
 * PassButtonTransform of the parent RecommendedGamesModuleViewModel as its two targets. Without
 * that parent, no targets are set.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ChangeAlphaWithDragDistance))]
public class RecommendedGamesCardIcon : MonoBehaviour
{
    public Image Background;
    public Image Icon;
    public Sprite PlayBackgroundSprite;
    public Sprite PassBackgroundSprite;
    public Sprite PlayIconSprite;
    public Sprite PassIconSprite;

    private Transform _playTarget;
    private Transform _passTarget;
	
    private void Start()
    {
        RecommendedGamesModuleViewModel recommendedGamesVM = GetComponentInParent<RecommendedGamesModuleViewModel>();
        if (recommendedGamesVM != null)
        {
            ChangeAlphaWithDragDistance alphaChanger = GetComponent<ChangeAlphaWithDragDistance>();
            
            _playTarget = recommendedGamesVM.PlayButtonTransform;
            _passTarget = recommendedGamesVM.PassButtonTransform;
            alphaChanger.Targets = new Transform[]
                                       {
                                           _playTarget,
                                           _passTarget
                                       };
        }
    }

    /// <summary>
    /// Only a transform equal to _playTarget selects the play sprites; anything else selects the
    /// pass sprites.
    /// </summary>
    public void OnClosestTargetDidChange(Transform transform)
    {
        Background.sprite = (transform == _playTarget) ? PlayBackgroundSprite : PassBackgroundSprite;
        Icon.sprite = (transform == _playTarget) ? PlayIconSprite : PassIconSprite;
    }
}
