/*
 * Declares a MonoBehaviour that has no members of its own.
 */
using UnityEngine;

namespace RentaFen
{
	public class StateActivation : MonoBehaviour
	{
	}
}
