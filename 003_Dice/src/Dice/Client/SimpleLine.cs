/*
 * Draws a line between two transforms as up to three GL line strokes stacked one pixel apart
 * vertically, and registers itself with the SimpleLineRenderer service while enabled. When an
 * ancestor ViewModel with a Segue is found, the line is added and removed as that view transitions
 * in and out, and Render skips drawing while that view is hidden or inactive.
 */
using UnityEngine;
using System.Collections;
using TorneVik.Common;

namespace Dice.Client
{
	public class SimpleLine : MonoBehaviour 
	{
		[SerializeField]
		private Transform _start;
		
		[SerializeField]
		private Transform _end;
		
		[SerializeField]
		private Material _lineMaterialTop;
		
		[SerializeField]
		private Material _lineMaterialMiddle;
		
		[SerializeField]
		private Material _lineMaterialBottom;
		
		/// <summary>
		/// Found once, by the first OnEnable; the null check there keeps later enables from
		/// subscribing twice.
		/// </summary>
		private RentaFen.ViewModel _owningViewModel;
		
		private Color _topColor;
		private Color _middleColor;
		private Color _bottomColor;
		
		private void OnEnable()
		{
			if (CommonServiceFactory.ServiceExists<SimpleLineRenderer>())
			{
				CommonServiceFactory.GetService<SimpleLineRenderer>().AddLine(this);
			}
			else
			{
				// If the service is not registered yet, a coroutine waits for it and then adds the
				// line.
				StartCoroutine(AddLineWhenReady());
			}
			
			// if there's no attached view model, attempt to find anything in our hierarchy that has a RentaFen.Segue
			if (_owningViewModel == null)
			{
				// Needs RootCanvasInfoService to be registered when the line is enabled.
				var canvas = CommonServiceFactory.GetService<RootCanvasInfoService>().RootCanvas.transform;
				var parent = transform.parent;
				// The walk stops at the root canvas, so a ViewModel on the canvas itself is never
				// picked; only one that also carries a Segue counts.
				while (parent != canvas && _owningViewModel == null)
				{
					var viewModel = parent.GetComponent<RentaFen.ViewModel>();
					if (viewModel != null && viewModel.GetComponent<RentaFen.Segue>() != null)
					{
						_owningViewModel = viewModel;
					}
					
					parent = parent.parent;
				}
				
				if (_owningViewModel != null)
				{
					_owningViewModel.WillTransitionIn += OnWillTransitionIn;
					_owningViewModel.WillTransitionOut += OnWillTransitionOut;
				}
			}
		}

		void OnWillTransitionIn()
		{
			CommonServiceFactory.GetService<SimpleLineRenderer>().AddLine(this);
		}

		void OnWillTransitionOut()
		{
			CommonServiceFactory.GetService<SimpleLineRenderer>().RemoveLine(this);
		}
		
		private IEnumerator FadeInWithParent()
		{
			yield return new WaitWhile(() => _owningViewModel.IsTransitioning);
				
			_topColor = _lineMaterialTop != null ? _lineMaterialTop.color : Color.black;
			_middleColor = _lineMaterialMiddle != null ? _lineMaterialMiddle.color : Color.black;
			_bottomColor = _lineMaterialBottom != null ? _lineMaterialBottom.color : Color.black;
			
			var currentAlpha = 0f;
			float speed = 0f;
			while (currentAlpha < 1f)
			{
				currentAlpha = Mathf.SmoothDamp(currentAlpha, 1f, ref speed, 0.4f, 100f);
				SetAlpha(currentAlpha);
				yield return null;
			}
			SetAlpha(1f);
			
		}
		
		private IEnumerator FadeOutWithParent()
		{
			_topColor = _lineMaterialTop != null ? _lineMaterialTop.color : Color.black;
			_middleColor = _lineMaterialMiddle != null ? _lineMaterialMiddle.color : Color.black;
			_bottomColor = _lineMaterialBottom != null ? _lineMaterialBottom.color : Color.black;
			
			var currentAlpha = 1f;
			float speed = 0f;
			while (currentAlpha > 0f)
			{
				currentAlpha = Mathf.SmoothDamp(currentAlpha, 0.1f, ref speed, 0.4f, 100f);
				SetAlpha(currentAlpha);
				yield return null;
			}
			SetAlpha(0f);
		}
		
		private void SetAlpha(float a)
		{
			if (_lineMaterialTop != null)
			{
				_topColor.a = a;
				_lineMaterialTop.color = _topColor;
			}
			
			if (_lineMaterialMiddle != null)
			{
				_middleColor.a = a;
				_lineMaterialMiddle.color = _middleColor;
			}
			
			if (_lineMaterialBottom != null)
			{
				_bottomColor.a = a;
				_lineMaterialBottom.color = _bottomColor;
			}
		}
		
		private void OnDisable()
		{
			// Removal here pairs with the add in OnEnable; transition subscriptions live until
			// OnDestroy.
			CommonServiceFactory.GetService<SimpleLineRenderer>().RemoveLine(this);
		}
		
		private void OnDestroy()
		{
			if (_owningViewModel != null)
			{
				_owningViewModel.WillTransitionIn -= OnWillTransitionIn;
				_owningViewModel.WillTransitionOut -= OnWillTransitionOut;
			}
		}
		
		private IEnumerator AddLineWhenReady()
		{
			// Checks every frame until SimpleLineRenderer is registered.
			yield return new WaitWhile(() => !CommonServiceFactory.ServiceExists<SimpleLineRenderer>());
			CommonServiceFactory.GetService<SimpleLineRenderer>().AddLine(this);
		}
		
		public void Render(float worldYPerPixel)
		{
			// With no owning view the line always draws; otherwise the view must be visible and
			// active.
			if (_owningViewModel == null || (_owningViewModel.IsVisible && _owningViewModel.isActiveAndEnabled))
			{
				// The bottom stroke sits worldYPerPixel below the endpoints, the middle one on
				// them and the top one above, each with its own material pass; a null material
				// leaves out its stroke. For worldYPerPixel 0.01 and a start at y 2, the strokes
				// start at y 1.99, 2 and 2.01.
				if (_lineMaterialBottom != null)
				{
					GL.Begin(GL.LINES);
					_lineMaterialBottom.SetPass(0);
					GL.Vertex3(_start.transform.position.x, _start.transform.position.y - worldYPerPixel, _start.transform.position.z);
					GL.Vertex3(_end.transform.position.x, _end.transform.position.y - worldYPerPixel, _end.transform.position.z);
					GL.End();
				}
				
				if (_lineMaterialMiddle != null)
				{
					GL.Begin(GL.LINES);
					_lineMaterialMiddle.SetPass(0);
					GL.Vertex3(_start.transform.position.x, _start.transform.position.y, _start.transform.position.z);
					GL.Vertex3(_end.transform.position.x, _end.transform.position.y, _end.transform.position.z);
					GL.End();
				}
				
				
				if (_lineMaterialTop != null)
				{
					GL.Begin(GL.LINES);
					_lineMaterialTop.SetPass(0);
					GL.Vertex3(_start.transform.position.x, _start.transform.position.y + worldYPerPixel, _start.transform.position.z);
					GL.Vertex3(_end.transform.position.x, _end.transform.position.y + worldYPerPixel, _end.transform.position.z); 
					GL.End();
				}
			}
		}
	}
}
