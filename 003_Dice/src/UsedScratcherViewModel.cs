/*
 * Animates a used scratcher ticket peeling away from its right side to reveal a new one.
 * FlipScratcher runs Start if it has not run yet, then drops any request made while a flip is in
 * progress. FlipRTL moves a follow point along an arc for 30 frames, and each frame
 * UpdateScratcherRTLToPoint clamps that point, works out the fold line and poses the clipping,
 * back, shadow and image objects. TweenForward then slides the clip away, notifies
 * ScratcherViewModel and calls Flip, which restores the hierarchy and fires OnFlip so PageFlipped
 * can clear _isFlipping. Every step reads the local-space reference points and radii that Start
 * computes once.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TorneVik.Common;

public class ScratchData
{
	public Vector2 fromPos, toPos;
	
	public ScratchData(Vector2 fromPos, Vector2 toPos)
	{
		this.fromPos = fromPos;
		this.toPos = toPos;
	}
}

public partial class UsedScratcherViewModel : RentaFen.ViewModel
{
	[SerializeField] private RectTransform _usedScratcher;
	[SerializeField] private Image _clippingPlane;
	[SerializeField] private Image _nextScratcherClip;
	[SerializeField] private Image _shadowImage;
	[SerializeField] private Image _nextScratcherImage;
	[SerializeField] private Image _scratcherBack;
	[SerializeField] private Image _usedScratcherImage;
	
	private Canvas _canvas;
	public UnityEvent OnFlip;
	private Sprite _newScratcherSprite;
	private float _radius1;
	private float _radius2;
	private float _pageFlipTime = 1;
	private int _animationFramesCount = 30;
	private bool _isFlipping;
	private Vector3 _scratcherBottom;
	private Vector3 _scratcherTop;
	private Vector3 _corner;
	private Vector3 _scratcherBottomRight;
	private Vector3 _scratcherBottomLeft;
	private Vector3 _followPoint;
	private bool _hasReachedStart = false;

	void Awake()
	{
		var canvasParent = GameObject.Find("Canvas");

		// If no object named Canvas exists, _canvas stays null and Start uses a scale factor of 1.
		if (canvasParent != null)
			_canvas = canvasParent.GetComponent<Canvas>();
	}

	protected override void Start()
    {
		// The guard lets FlipScratcher call Start early and keeps a later call from Unity from
		// computing the points again or adding a second OnFlip listener.
		if (!_hasReachedStart)
		{
			var currentScaleFactor = 1.0f;

			if (_canvas)
				currentScaleFactor = _canvas.scaleFactor;

			// The rect size is multiplied by the canvas scale factor here. Dividing by the same
			// factor later turns it back into rect units.
			var width = Mathf.Floor(_usedScratcher.rect.width * currentScaleFactor);
			var height = Mathf.Floor(_usedScratcher.rect.height * currentScaleFactor);

			// This listener is what clears _isFlipping once a flip ends, which is what lets
			// FlipScratcher run again.
			OnFlip.AddListener(PageFlipped);

			_nextScratcherImage.gameObject.SetActive(false);
			_scratcherBack.gameObject.SetActive(false);

			_newScratcherSprite = Sprite.Create(CommonServiceFactory.GetService<StaticImages>().DefaultScratcher, new Rect(0, 0, CommonServiceFactory.GetService<StaticImages>().DefaultScratcher.width, CommonServiceFactory.GetService<StaticImages>().DefaultScratcher.height), new Vector2(0.5f,0.5f));

			_usedScratcherImage.sprite = _newScratcherSprite;

			// Each reference point is offset from the ticket's world position by the scaled size
			// and then converted by transformPoint, so all later geometry works in the ticket's
			// local space.
			var bottom = _usedScratcher.transform.position + new Vector3(0, -height);

			_scratcherBottom = transformPoint(bottom);

			var bottomRight = _usedScratcher.transform.position + new Vector3(width, -height/2f);

			_scratcherBottomRight = transformPoint(bottomRight);

			var bottomLeft = _usedScratcher.transform.position + new Vector3(-width, -height/2f);

			_scratcherBottomLeft = transformPoint(bottomLeft);

			var top = _usedScratcher.transform.position + new Vector3(0, height);

			_scratcherTop = transformPoint(top);
			_radius1 = Vector2.Distance(_scratcherBottomLeft, _scratcherBottomRight);
			var invCurrentScaleFactorWidth = width / currentScaleFactor;
			var invCurrentScaleFactorHeight = height / currentScaleFactor;
			// _radius2 is the diagonal of the unscaled size; for example, 300 by 400 gives 500.
			_radius2 = Mathf.Sqrt(invCurrentScaleFactorWidth*invCurrentScaleFactorWidth + invCurrentScaleFactorHeight*invCurrentScaleFactorHeight);

			_clippingPlane.rectTransform.sizeDelta = new Vector2(invCurrentScaleFactorWidth, invCurrentScaleFactorHeight + invCurrentScaleFactorWidth * 0.6f);
			_shadowImage.rectTransform.sizeDelta = new Vector2(invCurrentScaleFactorWidth, invCurrentScaleFactorHeight + invCurrentScaleFactorWidth * 0.6f);
			_nextScratcherClip.rectTransform.sizeDelta = new Vector2(invCurrentScaleFactorWidth, invCurrentScaleFactorHeight + invCurrentScaleFactorWidth * 0.6f);

		}

		_hasReachedStart = true;
    }

	public void ResetScratcherFlip()
	{
		Flip();
	}
	
	public void TurnOnUsedScratcher()
	{
		if (_usedScratcher.gameObject.activeSelf)
			return;

		_usedScratcher.gameObject.SetActive(true);
	}

	private Vector3 transformPoint(Vector3 global)
	{
		// InverseTransformPoint turns a world point into the ticket's local space, and z is
		// dropped so every reference point lies at z = 0.
		Vector2 temp = _usedScratcher.InverseTransformPoint(global);
		return new Vector3(temp.x, temp.y, 0);
	}

	private void OnLoaded()
    {
		CommonServiceFactory.Register<UsedScratcherViewModel>(this);
    }

	private void UpdateScratcherRTLToPoint(Vector3 followLocation)
	{
		_followPoint = followLocation;
		
		// Each update first puts the shadow and back under the clipping plane and the used image
		// back under the ticket, keeping world poses, so the posing below always starts from the
		// same hierarchy.
		_shadowImage.transform.SetParent(_clippingPlane.transform, true);
		_shadowImage.transform.localPosition = new Vector3(0, 0, 0.0f);
		_shadowImage.transform.localEulerAngles = new Vector3(0, 0, 0.0f);
		
		_scratcherBack.transform.SetParent(_clippingPlane.transform, true);
		_usedScratcherImage.transform.SetParent(_usedScratcher.transform, true);

		_corner = Calc_C_Position(followLocation);
		Vector3 t0; //根据c点，求的t0的坐标

		var angle = Calc_T0_T1_Angle(_corner, _scratcherBottomRight, out t0);

		// Atan2 gives an angle from -180 to 180 degrees. Shifting any angle of -90 or more by -180
		// keeps the result between -270 and 0, and both clips are then turned by that value plus
		// 90.
		if (angle >= -90)
			angle -= 180;

		_clippingPlane.rectTransform.pivot = new Vector2(1, 0.15f);
		_clippingPlane.transform.eulerAngles = new Vector3(0, 0, angle + 90);
		_clippingPlane.transform.position = _usedScratcher.TransformPoint(t0);

		_scratcherBack.transform.position = _usedScratcher.TransformPoint(_corner);

		var d = t0.y - _corner.y; //compute the pie angle
		var d1 = t0.x - _corner.x;
		var r = Mathf.Atan2(d, d1) * Mathf.Rad2Deg;

		_scratcherBack.transform.eulerAngles = new Vector3(0, 0, r);
		_nextScratcherClip.transform.eulerAngles = new Vector3(0, 0, angle + 90);
		_nextScratcherClip.transform.position = _usedScratcher.TransformPoint(t0);

		// Moving the used image under the turned clip keeps its world pose while making it follow
		// that clip.
		_usedScratcherImage.transform.SetParent(_nextScratcherClip.transform, true);

		_shadowImage.rectTransform.SetParent(_scratcherBack.rectTransform, true);
	}

	/// <summary>
	/// The fold line is the perpendicular bisector of the dragged corner c and the ticket corner.
	/// t0 is where it meets the bottom edge through the bottom-left anchor, kept on the ticket by
	/// normalizeT1X; the result is the fold line's angle in degrees, from its midpoint towards t0.
	/// </summary>
	private float Calc_T0_T1_Angle(Vector3 c, Vector3 corner, out Vector3 t0)
	{
		var sb = _scratcherBottomLeft;
		var middle = (c + corner) / 2;
		var dx = corner.x - middle.x;
		var dy = corner.y - middle.y;
		// Points p of the fold line satisfy (p - middle) . (dx, dy) = 0; here p.y = sb.y.
		var x = Mathf.Approximately(dx, 0) ? sb.x : middle.x - (sb.y - middle.y) * dy / dx;
		t0 = new Vector3(normalizeT1X(x, corner, sb), sb.y, 0);
		return Mathf.Atan2(t0.y - middle.y, t0.x - middle.x) * Mathf.Rad2Deg;
	}

	private float normalizeT1X(float t1, Vector3 corner, Vector3 sb)
	{
		// Keeps t0 from passing the bottom-left anchor on the side away from the corner. With
		// corner.x 100 and sb.x -100, a t1 of -150 becomes -100, while -50 is kept.
		if (t1 > sb.x && sb.x > corner.x)
			return sb.x;
		if (t1 < sb.x && sb.x < corner.x)
			return sb.x;
		return t1;
	}

	private Vector3 Calc_C_Position(Vector3 followLocation)
	{
		_followPoint = followLocation;
		Vector3 c_pos;
		// c is first held within _radius1 of the bottom-left anchor: a follow point farther out is
		// moved to that radius along the same direction. For example, with _radius1 200, anchor
		// (0,0) and follow (300,400) at distance 500, c becomes (120,160).
		var k1 = _followPoint.y - _scratcherBottomLeft.y;
		var k2 = _followPoint.x - _scratcherBottomLeft.x;
		var k3 = Mathf.Atan2(k1, k2);
		var cacuCpos = new Vector3(_radius1 * Mathf.Cos(k3), _radius1 * Mathf.Sin(k3), 0) + _scratcherBottomLeft;
		var distance = Vector2.Distance(_followPoint, _scratcherBottomLeft);

		if (distance < _radius1)
			c_pos = _followPoint;
		else
			c_pos = cacuCpos;

		// c is then held within _radius2 of the top point in the same way, and this second clamp
		// applies last.
		var k11 = c_pos.y - _scratcherTop.y;
		var k21 = c_pos.x - _scratcherTop.x;
		var k31 = Mathf.Atan2(k11, k21);
		var f = new Vector3(_radius2 * Mathf.Cos(k31), _radius2 * Mathf.Sin(k31), 0) + _scratcherTop;
		var distance2 = Vector2.Distance(c_pos, _scratcherTop);

		if (distance2 > _radius2)
			c_pos = f;

		return c_pos;
	}

	void DragRightPageToPoint(Vector3 point)
	{
		_followPoint = point;
		// The drag setup shows the next image and the back at the used image's position with no
		// rotation, and puts the new sprite on the used image.
		_nextScratcherClip.rectTransform.pivot = new Vector2(0, 0.12f);
		_clippingPlane.rectTransform.pivot = new Vector2(1, 0.12f);
		_nextScratcherImage.gameObject.SetActive(true);
		_nextScratcherImage.rectTransform.pivot = new Vector2(0, 0); 

		_nextScratcherImage.transform.position = _usedScratcherImage.transform.position;
		_nextScratcherImage.transform.eulerAngles = new Vector3(0, 0, 0);

		// As first sibling, the next image is drawn before its siblings, so it lies beneath the
		// turning page.
		_nextScratcherImage.transform.SetAsFirstSibling();
		
		_scratcherBack.gameObject.SetActive(true);
		_scratcherBack.transform.position = _usedScratcherImage.transform.position;
		_scratcherBack.transform.eulerAngles = new Vector3(0, 0, 0);
		_usedScratcherImage.sprite = _newScratcherSprite;

		_shadowImage.gameObject.SetActive(true);
	}

	void TweenForward()
	{
		StartCoroutine(TweenTo(_scratcherBottomLeft, 1.0f, () => Flip()));
	}

	void Flip()
	{
		// Undoes the drag setup: the next image, back and used image return under the ticket with
		// world poses kept, and the page parts are hidden. ResetScratcherFlip calls this directly
		// to restore the ticket without animation.
		_nextScratcherImage.transform.SetParent(_usedScratcher.transform, true);
		_nextScratcherImage.gameObject.SetActive(false);
		
		_scratcherBack.gameObject.SetActive(false);
		_scratcherBack.transform.SetParent(_usedScratcher.transform, true);
		
		_usedScratcherImage.transform.SetParent(_usedScratcher.transform, true);
		_shadowImage.gameObject.SetActive(false);

		// OnFlip fires only after the hierarchy is restored; its PageFlipped listener ends the
		// flip.
		if (OnFlip != null)
			OnFlip.Invoke();

	}

	private IEnumerator TweenTo(Vector3 to, float duration, Action onFinish)
	{
		_nextScratcherImage.gameObject.SetActive(false);
		// With duration 1.0, steps is 40 and the loop runs 39 times, sliding the clipping plane 25
		// units left every 0.025 s: 975 units in about 0.975 s.
		int steps = (int)(duration / 0.025f);
		for (var i = 0; i < steps - 1; ++i)
		{
			_clippingPlane.transform.position = new Vector3(_clippingPlane.transform.position.x - 25, _clippingPlane.transform.position.y, _clippingPlane.transform.position.z);
			yield return new WaitForSeconds(0.025f);
		}

		// ScratcherViewModel is told the flip is complete only after the slide. The clipping plane
		// then goes back to its parent's origin and the next image is shown before onFinish runs.
		CommonServiceFactory.GetService<ScratcherViewModel>().ScratcherFlipComplete();
		_clippingPlane.transform.localPosition = Vector3.zero;
		_nextScratcherImage.gameObject.SetActive(true);
		if (onFinish != null)
			onFinish();
	}

	public void FlipScratcher()
	{
		if (!_hasReachedStart)
		{
			Start();
		}
		// Only PageFlipped clears this flag, through OnFlip at the end of Flip, so a request made
		// during a flip is dropped.
		if (_isFlipping)
		{
			return;
		}
		
		_isFlipping = true;
		
		var dt = _pageFlipTime / _animationFramesCount;
		
		var xc = (_scratcherBottomRight.x + _scratcherBottomLeft.x) / 2;  //半椭圆形的中心x坐标
		var xl = (_scratcherBottomRight.x - _scratcherBottomLeft.x) / 2 * 0.9f; //半椭圆形的x轴长度
		var h = Mathf.Abs(_scratcherBottomRight.y) * 0.9f; //半椭圆形的高
		var dx = xl * 2 / _animationFramesCount;//每次增加的x轴坐标

		StartCoroutine(FlipRTL(xc, xl, h, dt, dx));
	}

	IEnumerator FlipRTL(float xc, float xl, float h, float frameTime, float dx)
    {
   		// The follow point moves along y = -h(x - xc)²/xl², starting at (xc + xl, -h). x falls by
   		// dx = 2·xl/30 each frame, passing (xc, 0) on frame 15 and ending at x = xc - 28·xl/30 on
   		// the 30th update, one update per rendered frame.
   		var x = xc + xl; //x轴移动距离的坐标，开始时的
        var y = -h / (xl*xl) * (x - xc) * (x - xc); //根据坐标求的y坐标

        DragRightPageToPoint(new Vector3(x, y, 0));

        for (var i = 0; i < _animationFramesCount; i++)
        {
            y = -h / (xl*xl) * (x - xc) * (x - xc);
            UpdateScratcherRTLToPoint(new Vector3(x, y, 0));
       		yield return null;
            x = x - dx;
        }
		// Once the arc is done, TweenForward slides the page away and finishes through Flip.
		TweenForward();
    }
	
	private void PageFlipped()
	{
		_isFlipping = false;
	}
}
