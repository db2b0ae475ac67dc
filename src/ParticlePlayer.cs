/*
 * Wraps a ParticleSystem on the same object and destroys the object once a started playback has
 * stopped.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticlePlayer : MonoBehaviour {
    private bool begin;
    private ParticleSystem particles;

    private void Awake() {
        particles = GetComponent<ParticleSystem>();
    }

    public ParticleSystem GetParticles() {
        return particles;
    }

    public void Play() {
        particles.Play();
        begin = true;
    }

    private void Update() {
        // begin keeps a system that was never played from being destroyed.
        if(begin && particles.isStopped)
            Destroy(gameObject);
    }
}
