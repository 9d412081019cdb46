/*
 * Implements ISegueManager with a Segue method that does nothing.
 */
using UnityEngine;

namespace RentaFen
{
	public class StubSegueManager : ISegueManager
	{
		public void Segue(Segue segue, ViewModel from, ViewModel to, bool reverseEdge)
		{
		}
	}
}
