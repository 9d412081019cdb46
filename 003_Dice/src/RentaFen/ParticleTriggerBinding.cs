/*
 * Plays the sibling ParticleSystem each time the bound trigger is raised.
 */
using UnityEngine;

namespace RentaFen
{
	[RequireComponent(typeof(ParticleSystem))]
	public class ParticleTriggerBinding : TriggerBinding {
		protected override void OnTriggerRaised (object data)
		{
			GetComponent<ParticleSystem>().Play ();
		}
	}
}
