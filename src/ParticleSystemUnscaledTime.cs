using UnityEngine;
/// <summary>
/// This script allows the particle system to be updated even when Time.timeScale = 0.
/// </summary>
public class ParticleSystemUnscaledTime : MonoBehaviour
{
	private ParticleSystem ParticleSystem; // Reference to the particle system component.
	void Awake()
	{
		ParticleSystem = GetComponent<ParticleSystem>(); // Find the particle system component.
	}
	void Update()
	{
		// Simulate with restart false advances from the current state; once the system is dead it
		// is no longer stepped.
		if (ParticleSystem.IsAlive()){ // If the particle is still alive.
			ParticleSystem.Simulate(Time.unscaledDeltaTime, true, false); // Update the particle to use unscaled time.
		}
	}
}
