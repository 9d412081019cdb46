/*
 * Tilts each carousel item about its Y axis every frame according to how far its center sits left
 * or right of the lens center, so items near the middle face forward and items further out turn
 * away.
 */
using UnityEngine;

public class CarouselItem : MonoBehaviour 
{
	private RectTransform lensRectTransform;
    private RectTransform itemRectTransform;
	private Vector3[] itemCorners = new Vector3[4];
	private Vector3[] lensCorners = new Vector3[4];

	private void Start()
	{
		itemRectTransform = GetComponent<RectTransform>();
		// The lens is taken to be the grandparent, which is the object whose horizontal center
		// marks zero tilt.
		lensRectTransform = transform.parent.parent.GetComponent<RectTransform>();
	}

    void Update()
    {
		itemRectTransform.GetWorldCorners(itemCorners);
		lensRectTransform.GetWorldCorners(lensCorners);

		// GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so averaging
		// corners 0 and 2 gives the center x.
		float thisCenterX = (itemCorners[0].x + itemCorners[2].x) * 0.5f;
		float lensCenterX = (lensCorners[0].x + lensCorners[2].x) * 0.5f;

		float offset = thisCenterX - lensCenterX;

		//-88 to 88 degrees is kind of maxxing the y delta between corners to ~8.0f           
		float rotation = Mathf.Clamp(offset / 2, - 88, 88);
		
		// Example: an offset of 100 world units gives 50 degrees, and an offset of 300 gives 150,
		// which clamps to 88.
		transform.localEulerAngles = new Vector3(0, rotation, 0);
    }
}
