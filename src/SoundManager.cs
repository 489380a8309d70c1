/*
 * Keeps named audio clips in a dictionary that Unity serializes through the Sound array,
 * converting between the two around each serialization, and plays clips through NGUITools. Mute is
 * tied to NGUITools.soundVolume and the bgm source, and Vibrate acts only when Vibration is set.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using SoldeFen;

public class SoundManager : SoldeFen.SSingleton<SoundManager>, ISerializationCallbackReceiver
{
  public AudioSource bgm;
  public SoundData[] Sound = new SoundData[0];

  private Dictionary<string, AudioClip> dict = new Dictionary<string, AudioClip>();

  public AudioClip this[string key]
  {
    get { return dict.ContainsKey(key) ? dict[key] : null; }
  }

  public bool Mute
  {
    set
    {
      if (bgm != null)
      {
        // Sets both the NGUI effect volume and the music volume to 0 when muting and 1 otherwise;
        // the getter reports muted only when the NGUI volume is exactly 0.
        bgm.volume = NGUITools.soundVolume = (value ? 0 : 1);
      }
    }
    get
    {
      return NGUITools.soundVolume == 0;
    }
  }

  public bool Vibration
  {
    get;
    set;
  }

  public void Play(string name)
  {
    if (dict.ContainsKey(name))
    {
      NGUITools.PlaySound(dict[name]);
    }
    else
    {
      Debug.Log(name);
    }
  }

  /// <summary>
  /// Fills {0} with a random integer from start up to but not including end, so "hit{0}" with 1 and
  /// 4 plays hit1, hit2 or hit3.
  /// </summary>
  public void Play(string key, int start, int end)
  {
    Play(string.Format(key, UnityEngine.Random.Range(start, end)));
  }

  public void Vibrate()
  {
    if (Vibration)
    {
      Handheld.Vibrate();
    }
  }

  [System.Serializable]
  public class SoundData
  {
    public string key;
    public AudioClip sound;

    public SoundData(string key, AudioClip sound)
    {
      this.key = key;
      this.sound = sound;
    }
  }

  public void OnBeforeSerialize()
  {
    Sound = new SoundData[dict.Count];
    int i = 0;

    foreach (var pair in dict)
    {
      Sound[i++] = new SoundData(pair.Key, pair.Value);
    }
  }

  public void OnAfterDeserialize()
  {
    dict.Clear();
    for (int i = 0; i < Sound.Length; i++)
    {
      // Empty or duplicate keys are renamed "key" plus the index, or the next free number after
      // it, so Add never throws; a second "jump" at index 4 becomes "key4".
      for (int n = i; string.IsNullOrEmpty(Sound[i].key) || dict.ContainsKey(Sound[i].key); n++)
      {
        Sound[i].key = string.Format("key{0}", n);
      }
      dict.Add(Sound[i].key, Sound[i].sound);
    }
  }
}
