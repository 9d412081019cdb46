/*
 * When its trigger is raised, starts the sibling ParticleSystem if it is not already playing. It
 * then turns emission on or off from the serialized flag.
 */
using UnityEngine;

namespace RentaFen
{
	[RequireComponent(typeof(ParticleSystem))]
	public class ParticleEmissionTriggerBinding : TriggerBinding
	{
		[SerializeField]
		private bool _enableEmission;

		#region implemented abstract members of PropertyBinding

		protected override void OnTriggerRaised (object data)
		{
			ParticleSystem particleSystemVar = GetComponent<ParticleSystem>();
			if (!particleSystemVar.isPlaying) {
				particleSystemVar.Play();
			}

			ParticleSystem.EmissionModule em = particleSystemVar.emission;
			em.enabled = _enableEmission;
		}

		#endregion
	}
}
