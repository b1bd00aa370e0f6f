using UnityEngine;

/// <summary>
/// Plays and stops the particle systems of the death effect together.
/// </summary>
public class ICN_DeathParticleController : MonoBehaviour
{
    public ParticleSystem[] Particles;

    public void Play()
    {
        foreach (ParticleSystem particles in Particles) particles.Play();
    }

    public void Stop()
    {
        foreach (ParticleSystem particles in Particles) particles.Stop();
    }
}
