/*
 * Swaps this icon's background and foreground sprites between play and pass versions, driven by
 * ChangeAlphaWithDragDistance. In Start, the required ChangeAlphaWithDragDistance gets the play
 * and pass button transforms of the parent SuggestedUsersViewModel as its two targets. Without
 * that parent, no targets are set.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ChangeAlphaWithDragDistance))]
public class PlayerAvatarPlayPassIcon : MonoBehaviour
{
    public Image Background;
    public Image Icon;
    public Sprite PlayBackgroundSprite;
    public Sprite PassBackgroundSprite;
    public Sprite PlayIconSprite;
    public Sprite PassIconSprite;

    private Transform PlayTarget;
    private Transform PassTarget;
	
    private void Start()
    {
        SuggestedUsersViewModel suggestedUsersVM = GetComponentInParent<SuggestedUsersViewModel>();
        if (suggestedUsersVM != null)
        {
            ChangeAlphaWithDragDistance alphaChanger = GetComponent<ChangeAlphaWithDragDistance>();
            
            PlayTarget = suggestedUsersVM.PlayButton;
            PassTarget = suggestedUsersVM.PassButton;
            alphaChanger.Targets = new[]
                                       {
                                           PlayTarget,
                                           PassTarget
                                       };
        }
    }

    /// <summary>
    /// Only a transform equal to the play target selects the play sprites; any other transform
    /// selects the pass sprites.
    /// </summary>
    public void OnClosestTargetDidChange(Transform transform)
    {
        Background.sprite = (transform == PlayTarget) ? PlayBackgroundSprite : PassBackgroundSprite;
        Icon.sprite = (transform == PlayTarget) ? PlayIconSprite : PassIconSprite;
    }
}
