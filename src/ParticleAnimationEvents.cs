/*
 * Plays, stops, pauses or clears one listed particle system, or turns its emission on or off,
 * chosen by its GameObject's name; StopAllParticleSystems stops them all. ExecuteInEditMode makes
 * the component run in the editor too.
 */
using UnityEngine;
using System.Collections.Generic;


[ExecuteInEditMode]
public class ParticleAnimationEvents : MonoBehaviour
{
	private Transform _transform;
	public List<ParticleSystem> particleSystems;
		
	public void DoNothing()
	{
	}

	public void PlayParticleSystem(string nameOfParticleSystem)
	{
		ParticleSystem particle = FindParticleSystemByName(nameOfParticleSystem);
		
		if (particle != null)
		{
			particle.Play();
		}
	}

	public void StopParticleSystem(string nameOfParticleSystem)
	{
		ParticleSystem particle = FindParticleSystemByName(nameOfParticleSystem);
		
		if (particle != null)
		{
			particle.Stop();
		}
	}

	public void ClearParticleSystem(string nameOfParticleSystem)
	{
		ParticleSystem particle = FindParticleSystemByName(nameOfParticleSystem);

		if (particle != null)
		{
			particle.Clear();
		}
	}
	
	public void PauseParticleSystem(string nameOfParticleSystem)
	{
		ParticleSystem particle = FindParticleSystemByName(nameOfParticleSystem);
		
		if (particle != null)
		{
			particle.Pause();
		}
	}
	
	public void EnableEmissionOnParticleSystem(string nameOfParticleSystem)
	{
		ParticleSystem particle = FindParticleSystemByName(nameOfParticleSystem);
		
		if (particle != null)
		{
			// EmissionModule is a struct handle onto the system, so setting enabled on this local
			// copy still changes the particle system itself.
			ParticleSystem.EmissionModule emitter = particle.emission;
			emitter.enabled = true;
		}
	}

	public void DisableEmissionOnParticleSystem(string nameOfParticleSystem)
	{
		ParticleSystem particle = FindParticleSystemByName(nameOfParticleSystem);
		
		if (particle != null)
		{
			ParticleSystem.EmissionModule emitter = particle.emission;
			emitter.enabled = false;
		}
	}

	
	
	private ParticleSystem FindParticleSystemByName(string nameOfParticleSystem)
	{
		ParticleSystem particle = null;

		// A null name matches nothing. Otherwise the first non-null entry whose GameObject name
		// equals the argument exactly, case included, is returned. With no match it returns null,
		// and every caller then does nothing.
		if (nameOfParticleSystem != null)
		{
			foreach (ParticleSystem temp in particleSystems)
			{
				if (temp != null && temp.gameObject.name == nameOfParticleSystem)
				{
					particle = temp;
					break;
				}
			}
		}

		return particle;
	}

	public void StopAllParticleSystems()
	{
		// Null slots in the list are skipped.
		for (int i = 0; i < particleSystems.Count; i++)
		{
			if (particleSystems[i] != null)
			{
				particleSystems[i].Stop();
			}
		}
	}
}
