/*
 * Registers FoldAnimation for both views. Then, when both views exist and share a parent, it moves
 * the outgoing view to a later sibling index than the incoming one, so it draws on top.
 */
using UnityEngine;

namespace RentaFen
{
	public class FoldSegue : Segue
	{
		public override void Begin ()
		{
			RegisterFromAnimationType(typeof(FoldAnimation));
			RegisterToAnimationType(typeof(FoldAnimation));
			base.Begin();		

			if (To != null && From != null && fromRectxform.parent == toRectxform.parent)
			{
				// put the "from" element on top
				int targetIndex = toRectxform.GetSiblingIndex();
				fromRectxform.SetSiblingIndex(targetIndex + 1);
			}
		}
	}
}
