/*
 * Trail that forwards death, pause and play to every particle system in its hierarchy.
 */
using UnityEngine;

public class ParticleTrail : TrailBehaviour
{

    ParticleSystem[] particles;

    private void Awake()
    {
        // Collected once here, so particle systems added to the hierarchy later are not
        // controlled.
        particles = GetComponentsInChildren<ParticleSystem>();
    }

    public override void OnDeath()
    {
        foreach (ParticleSystem particle in particles)
            particle.Stop();
    }

    public override void OnPause()
    {
        foreach (ParticleSystem particle in particles)
            particle.Pause();
    }

    public override void OnPlay()
    {
        foreach (ParticleSystem particle in particles)
            particle.Play();
    }
}
