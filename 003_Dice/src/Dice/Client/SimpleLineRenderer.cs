/*
 * Keeps a list of SimpleLine objects and asks each to render after the camera draws, passing the
 * world height of one screen pixel measured from the root canvas. Start measures this once,
 * measures again on every ScreenLayoutChangedEvent, and registers the component as a service only
 * after the first measurement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

namespace Dice.Client
{
	public class SimpleLineRenderer : MonoBehaviour
	{
		[SerializeField]
		private Material _lineMaterialTop;
		[SerializeField]
		private Material _lineMaterialMiddle;
		[SerializeField]
		private Material _lineMaterialBottom;
		[SerializeField]
		private GameObject _overObject;

		private List<SimpleLine> _lines = new List<SimpleLine>();
		private float _worldYPerPixel;

		IEnumerator Start()
		{
			// Waits one frame before the first measurement and the service registration.
			yield return null;

			ComputerParameters();

			DomainEvents.RegisterDomainEventHandler<ScreenLayoutChangedEvent>(evt =>
			{
				ComputerParameters();
			});

			CommonServiceFactory.Register<SimpleLineRenderer>(this);
		}

		private void ComputerParameters()
		{
			var canvas = CommonServiceFactory.GetService<RootCanvasInfoService>().RootCanvas;
			var canvasRect = canvas.GetComponent<RectTransform>();
			var corners = new Vector3[4];
			canvasRect.GetWorldCorners(corners);
			// GetWorldCorners fills bottom-left first and top-right third, so this is the canvas
			// height in world units; for example, 10 units over a 1080-pixel screen gives about
			// 0.00926 units per pixel.
			var worldHeight = Mathf.Abs(corners[2].y - corners[0].y);
			_worldYPerPixel = worldHeight / Screen.height;
		}

		/// <summary>
		/// Add the line, if it's not already there.
		/// </summary>
		/// <param name="line">Line.</param>
		public void AddLine(SimpleLine line)
		{
			if (!_lines.Contains(line))
			{
				_lines.Add(line);
			}
		}

		/// <summary>
		/// Remove the line.
		/// </summary>
		/// <param name="line">Line.</param>
		public void RemoveLine(SimpleLine line)
		{
			_lines.Remove(line);
		}

		/// <summary>
		/// Unity calls OnPostRender only when this component is on a camera's GameObject, and lines
		/// are drawn in the order they were added.
		/// </summary>
		void OnPostRender()
		{
			for (var idx = 0; idx < _lines.Count; ++idx)
			{
				_lines[idx].Render(_worldYPerPixel);
			}
		}
	}
}
