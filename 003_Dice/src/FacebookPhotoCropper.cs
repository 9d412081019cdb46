/*
 * Shows a photo behind a square crop selector and lets the user pan and resize the crop, which is
 * stored as a center and half-side in the photo's own pixels. SetPhoto loads the texture and
 * allows interaction only once loading finishes. MoveAllHandles and CropHandleDragged change the
 * center or half-side, then call UpdateSelector to clamp both and reposition the image. The
 * selector always fills the stage, so resizing the crop rescales the image rather than the
 * selector. CropInfo reports the final state for upload.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TorneVik.Common;
using Dice.Client;

public class FacebookPhotoCropper : MonoBehaviour
{
    public RectTransform uncroppedImageTransform;
    public RawImage uncroppedImage;
    public RectTransform cropSelector;
    public FacebookPhotoSelectViewModel selectViewModel;

    [Tooltip("When the user drag the stage, will they drag the image or drag the selector? True for image.")]
    public bool naturalDragDirection = true;

    [Tooltip("How large is the selection stage relative to the canvas.")]
    public float canvasViewRadius = 200f;

    [Tooltip("Minimum size in pixels that can be selected.")]
    public float minPixelRadius = 32f;

    FacebookAlbumResponseDtos.FacebookPhotoDto _photo;
    
    bool _allowInteraction;
    
    // Resizing records
    Coroutine _resizeRoutine;

    float _selectorRadiusPixels;
    Vector2 _selectorCenterPixels; // Relative to image center.

    /// <summary>
    /// The raw image is drawn at twice this scale, so one raw pixel covers 2 * _imageScale canvas
    /// units.
    /// </summary>
    float _imageScale; // Scale of RawImage to canvasViewRadius.
    Vector2 _imageRawSize; // Raw pixel size of image to determine edges.

    RootCanvasInfoService _rootCanvasService;

    IndeterminateOperationPopup _loadingPopup;
    
    protected void Start ()
    {
        // Both drag handlers use this service to turn screen deltas into canvas units.
        _rootCanvasService = CommonServiceFactory.GetService<RootCanvasInfoService>();
    }

	public void SetPhoto(FacebookAlbumResponseDtos.FacebookPhotoDto photo)
	{
		// Drags are ignored until the final texture is in place, since the size and scale fields
		// still describe the previous photo.
		_allowInteraction = false;

		_photo = photo;

        _selectorRadiusPixels = this.canvasViewRadius;

        _imageScale = 1;

        var popup = new IndeterminateOperationPopup();
        _loadingPopup = popup;

        // Two loads of the same source run in sequence: the first only shows a fitted preview, and
        // the second resets the crop and enables interaction.
        StartCoroutine(CommonServiceFactory.GetService<TextureManager>().GetTexture(photo.source, (tempTexture) =>
        {
            uncroppedImage.texture = tempTexture;
            uncroppedImage.SetNativeSize();

            _imageRawSize = this.uncroppedImageTransform.sizeDelta;

            // Fits the longer side to the stage: for 800x600 with canvasViewRadius 200, the scale
            // is min(0.25, 0.333) = 0.25, and the doubled localScale shows 400x300.
            this._imageScale = Mathf.Min(this.canvasViewRadius / _imageRawSize.x,
                this.canvasViewRadius / _imageRawSize.y);

            this.uncroppedImageTransform.localScale = Vector3.one * this._imageScale * 2;
            this.uncroppedImageTransform.anchoredPosition = Vector2.zero;

            StartCoroutine(CommonServiceFactory.GetService<TextureManager>().GetTexture(photo.source, (trueTexture) =>
            {
                popup.ReleaseReservation();
                // A later SetPhoto replaces _loadingPopup, so the field is cleared only if it
                // still holds this load's popup; that popup is released either way.
                if (_loadingPopup == popup)
                {
                    _loadingPopup = null;
                }

                uncroppedImage.texture = trueTexture;
                uncroppedImage.SetNativeSize();

                _imageRawSize = this.uncroppedImageTransform.sizeDelta;

                this._imageScale = Mathf.Min(this.canvasViewRadius / _imageRawSize.x,
                    this.canvasViewRadius / _imageRawSize.y);

                this.uncroppedImageTransform.localScale = Vector3.one * this._imageScale * 2;
                this.uncroppedImageTransform.anchoredPosition = Vector2.zero;

                // Starts as large as possible; UpdateSelector then clamps it to half the shorter
                // side, for example 600 to 300 on an 800x600 image.
                this._selectorRadiusPixels = Mathf.Min(_imageRawSize.x, _imageRawSize.y);
                this._selectorCenterPixels = Vector2.zero;

                UpdateSelector();

                this._allowInteraction = true;
            }, false));
        }, false));
	}

    /// <summary>
    /// Clamps the half-side and then the center so the square stays inside the image. The scale
    /// makes the crop's full side span 2 * canvasViewRadius, and the image is shifted by -center,
    /// so the selector's size always works out to 2 * canvasViewRadius and its position to zero.
    /// Example: 800x600 with a half-side of 300 gives a scale of 200/600, an image drawn at 533x400
    /// and a 400-unit selector.
    /// </summary>
    void UpdateSelector()
    {
        Vector2 halfRaw = _imageRawSize * 0.5f;
        this._selectorRadiusPixels = Mathf.Clamp(_selectorRadiusPixels, minPixelRadius, Mathf.Min(halfRaw.x, halfRaw.y));
        this._selectorCenterPixels = new Vector2(
            Mathf.Clamp(_selectorCenterPixels.x, -halfRaw.x + this._selectorRadiusPixels, halfRaw.x - this._selectorRadiusPixels),
            Mathf.Clamp(_selectorCenterPixels.y, -halfRaw.y + this._selectorRadiusPixels, halfRaw.y - this._selectorRadiusPixels));

        this._imageScale = this.canvasViewRadius / (this._selectorRadiusPixels * 2);

        var newScreenSelectorCenter = -(_selectorCenterPixels * _imageScale * 2);

        this.uncroppedImageTransform.anchoredPosition = newScreenSelectorCenter;
        this.uncroppedImageTransform.localScale = Vector3.one * _imageScale * 2;

        this.cropSelector.sizeDelta = Vector2.one * (this._selectorRadiusPixels * _imageScale * 4);
        this.cropSelector.anchoredPosition = (this._selectorCenterPixels * _imageScale * 2) + this.uncroppedImageTransform.anchoredPosition;
    }

    public void MoveAllHandles(BaseEventData data)
    {
        if (!this._allowInteraction)
        {
            return;
        }

        var canvasDelta = this._rootCanvasService.TransformScreenDeltaToCanvas(((PointerEventData)data).delta);

        // Dividing by _imageScale and halving divides by the drawn size of one raw pixel, turning
        // the canvas delta into raw pixels. At scale 1/3, a 10-unit drag moves the center 15
        // pixels. Negating the delta makes the image follow the pointer.
        canvasDelta *= (1 / this._imageScale);

        canvasDelta *= (naturalDragDirection ? -1 : 1);
        canvasDelta *= 0.5f;

        this._selectorCenterPixels += canvasDelta;

        UpdateSelector();
    }

    public void DragEnded(BaseEventData a)
    {
        if (!this._allowInteraction)
        {
            return;
        }

        UpdateSelector();
    }

    public struct CropResult
    {
        public readonly Rect pixelCropRect;
        public readonly string url;

        public CropResult(Rect pixelCropRect, string url)
        {
            this.pixelCropRect = pixelCropRect;
            this.url = url;
        }
    }

    public CropResult CropInfo
    {
        // The Rect's position holds the crop center relative to the image center, not a corner;
        // SaveCrop converts it to a corner.
        get { return new CropResult(new Rect(this._selectorCenterPixels, Vector2.one * (_selectorRadiusPixels * 2)),
            _photo.source); }
    }

    public void CropHandleDragged(PhotoCropDragger handle, PointerEventData data)
    {
        if (!this._allowInteraction)
        {
            return;
        }

        // Unlike panning, this delta stays in canvas units and is added straight to the half-side.
        // Dragging a handle away from the center grows the crop, unless naturalDragDirection flips
        // the sign and shrinks it instead.
        var delta = this._rootCanvasService.TransformScreenDeltaToCanvas(data.delta);
        delta *= (naturalDragDirection ? -1 : 1);

        if (handle.position == PhotoCropDragger.DragPosition.Right)
        {
            this._selectorRadiusPixels += delta.x;
        }
        else if (handle.position == PhotoCropDragger.DragPosition.Left)
        {
            this._selectorRadiusPixels -= delta.x;
        }
        else if (handle.position == PhotoCropDragger.DragPosition.Top)
        {
            this._selectorRadiusPixels += delta.y;
        }
        else if (handle.position == PhotoCropDragger.DragPosition.Bottom)
        {
            this._selectorRadiusPixels -= delta.y;
        }

        UpdateSelector();
    }

    /// <summary>
    /// Nothing shown assigns _resizeRoutine, so that part only acts if it is set elsewhere.
    /// Also releases the loading popup, since disabling stops the load coroutines.
    /// </summary>
    protected void OnDisable()
    {
        if (this._loadingPopup != null)
        {
            this._loadingPopup.ReleaseReservation();
            this._loadingPopup = null;
        }
        if (this._resizeRoutine != null)
        {
            StopCoroutine(this._resizeRoutine);
            this._resizeRoutine = null;
        }
    }
}
