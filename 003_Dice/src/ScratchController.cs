/*
 * Makes a RawImage's texture scratch off. While mouse button 0 is held over the image (or, with no
 * mouse, the first touch is over it), pixels around the pointer get alpha 0 and the particle
 * transform follows the pointer. Start points the image at the serialized texture and sets every
 * pixel's alpha to 1. Each hit becomes a flat pixel index, and PaintAlpha reads all pixels, clears
 * a diamond around that index, writes them back and applies them.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class ScratchController : MonoBehaviour
{
	[SerializeField] private RawImage image;
	[SerializeField] private Texture2D texture;
	[SerializeField] private Transform _particalEffectPos;
    private Texture2D _proceduralTexture;
	private Vector2 _textureSize = new Vector2(32, 32);
	/// <summary>
	/// Radius of the cleared diamond in pixels, counted as row distance plus column distance.
	/// </summary>
	private int scratchSize = 25;
	private float _width, _height;
	private bool _isScratching = false;

	public void Start()
    {
		Vector3[] v = new Vector3[4];
		image.rectTransform.GetLocalCorners(v);
		// GetLocalCorners returns bottom-left, top-left, top-right, bottom-right, so these give
		// the rect's width and height in local units.
		_width = Mathf.Abs(v[2].x - v[1].x);
		_height = Mathf.Abs(v[1].y - v[0].y);
		_textureSize = new Vector2(_width, _height);
        _proceduralTexture = new Texture2D(Mathf.FloorToInt(_textureSize.x), Mathf.FloorToInt(_textureSize.y));
		// From here _proceduralTexture refers to the serialized texture itself, so every alpha
		// edit changes that object.
		_proceduralTexture = texture;
        image.texture = _proceduralTexture;
        ResetAlpha();
    }

    public bool IsScratching
    {
        get { return _isScratching; }
    }

    public void Update()
    {
        if (Input.mousePresent)
        {
            if (image != null && Input.GetMouseButton(0))
            {
                Vector2 localCursor;
                // A null camera suits a screen-space overlay canvas. If the conversion fails the
                // method returns and _isScratching keeps its value, as it also does when the point
                // falls outside the rect.
                if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(image.rectTransform, Input.mousePosition, null, out localCursor))
                    return;
                var uvCenter = image.rectTransform.rect;
                if (uvCenter.Contains(localCursor))
                {
                    _isScratching = true;
                    _particalEffectPos.localPosition = localCursor;
                    var index = Vector2ToArrayIndex(localCursor);
                    PaintAlpha(index);

                }
            }
            else
                _isScratching = false;
        }
        else if (image != null && Input.touches.Length > 0)
        {
            Vector2 localCursor;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(image.rectTransform, Input.GetTouch(0).position, null, out localCursor))
                return;
            if (image.rectTransform.rect.Contains(localCursor))
            {
                _isScratching = true;
                _particalEffectPos.localPosition = localCursor;
                var index = Vector2ToArrayIndex(localCursor);
                PaintAlpha(index);
            }
        }
        else
            _isScratching = false;
    }

    /// <summary>
    /// Adding half the size turns centered-pivot coordinates into coordinates from the bottom-left.
    /// The index is then row-major from the bottom row, the same order GetPixels uses, with one
    /// local unit taken as one pixel. Example: width 200, height 100 and point (-90, 10) give (10,
    /// 60), so the index is 10 + 200*60 = 12010.
    /// </summary>
    private int Vector2ToArrayIndex(Vector2 position) {
		Vector2 uvPos = new Vector2 (position.x + _width * .5f, position.y + _height * .5f);
		var index = (int)Mathf.Floor(Mathf.Floor (uvPos.x) + Mathf.Floor (_width) * Mathf.Floor (uvPos.y));
		return index;
	}

	public void PaintAlpha(int index) {
		Color[] texturePixels= _proceduralTexture.GetPixels ();
		// An out-of-range index clears nothing, but the pixels are still written back and applied.
		if(texturePixels.Length > index) {
			Color color = texturePixels [index];
			color.a = 0;
			texturePixels [index] = color;
			if (scratchSize > 1) {
				// For each ring i, the pixels i rows up and down are cleared. The inner loop then
				// walks the four diagonals between those pixels, so together the rings form a
				// diamond of radius scratchSize.
				for (int i = 1; i <= scratchSize; i++) {
					int rightNumber = index + (int)(_width * i);
					int leftNumber = index - (int)(_width * i);
					int minusOne = index - i;
					if (rightNumber < texturePixels.Length) {
						color = texturePixels [rightNumber];
						color.a = 0;
						texturePixels [rightNumber] = color;
					}
					if (leftNumber >= 0) {
						color = texturePixels [leftNumber];
						color.a = 0;
						texturePixels [leftNumber] = color;
					}
					// The column guards skip the left or right parts near an edge so they do not
					// wrap into the neighbouring row. The vertical line is cleared regardless.
					if (index % _width > scratchSize) {
						color = texturePixels [minusOne];
						color.a = 0;
						texturePixels [minusOne] = color;
					}
					for (int j = 0; j < i; j++) {
						int topNumber = rightNumber - (int)(_width * (j + 1)) + (j + 1);
						if (topNumber >= 0 && topNumber < texturePixels.Length && index % _width < _width - scratchSize) {
							color = texturePixels [topNumber];
							color.a = 0;
							texturePixels [topNumber] = color;
						}
						int topNumber2 = leftNumber + (int)(_width * (j + 1)) + (j + 1);
						if (topNumber2 >= 0 && topNumber2 < texturePixels.Length && index % _width < _width - scratchSize) {
							color = texturePixels [topNumber2];
							color.a = 0;
							texturePixels [topNumber2] = color;
						}
						int topNumber3 = minusOne + (int)(_width * (j + 1)) + (j + 1);
						if (topNumber3 < texturePixels.Length && topNumber3 >= 0 && index % _width > 1 + scratchSize) {
							color = texturePixels [topNumber3];
							color.a = 0;
							texturePixels [topNumber3] = color;
						}
						int bottomNumber = minusOne - (int)(_width * (j + 1)) + (j + 1);
						if (bottomNumber >= 0 && bottomNumber < texturePixels.Length && index % _width > 1 + scratchSize) {
							color = texturePixels [bottomNumber];
							color.a = 0;
							texturePixels [bottomNumber] = color;
						}
					}
				}
			}
		}
		_proceduralTexture.SetPixels(texturePixels);
		_proceduralTexture.Apply ();
    }

	public void ResetAlpha() {
		Color[] texturePixels = _proceduralTexture.GetPixels ();
		for (var i = 0; i < texturePixels.Length; i++) {
			Color color = texturePixels [i];
			color.a = 1;
			texturePixels [i] = color;
		}
		_proceduralTexture.SetPixels (texturePixels);
		_proceduralTexture.Apply ();
	}
}
