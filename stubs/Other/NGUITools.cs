// Plain stand-in for NGUI's NGUITools (global namespace): the effect volume and PlaySound.
using UnityEngine;

public static class NGUITools
{
    static AudioSource source;

    public static float soundVolume { get; set; } = 1f;

    /// <summary>Plays the clip once on an AudioSource of a hidden object that survives scene
    /// loads (made on first use, made again if destroyed). Returns null when there is no clip or
    /// the volume is off.</summary>
    public static AudioSource PlaySound(AudioClip clip)
    {
        if (clip == null || soundVolume <= 0.01f) return null;
        if (source == null)
        {
            var go = new GameObject("NGUITools sound");
            Object.DontDestroyOnLoad(go);
            source = go.AddComponent<AudioSource>();
        }
        source.volume = soundVolume;
        source.PlayOneShot(clip);
        return source;
    }
}
