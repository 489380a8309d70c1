using UnityEngine;

/// <summary>
/// Plays or stops a set of particle systems together, as the truck's jets and the boiler's steam.
/// </summary>
public static class ParticleSystemExtensions
{
    public static void SetPlaying(this ParticleSystem[] systems, bool flag)
    {
        if (systems == null)
        {
            return;
        }
        foreach (var system in systems)
        {
            if (flag)
            {
                system.Play();
            }
            else
            {
                system.Stop();
            }
        }
    }
}
