using System.Collections.Generic;
using UnityEngine;

public class SpriteManager : SoldeFen.SSingleton<SpriteManager>, ISerializationCallbackReceiver
{
    [System.Serializable]
    public class SpriteData
    {
        public string key;
        public Sprite sprite;
        public SpriteData(string key, Sprite sprite)
        {
            this.key = key;
            this.sprite = sprite;
        }
    }

    public SpriteData[] Sprites = new SpriteData[] { };
    Dictionary<string, Sprite> dict = new Dictionary<string, Sprite>();

    /// <summary>
    /// Returns null for an unknown key.
    /// </summary>
    public Sprite this[string key]
    {
        get
        {
            if (!dict.ContainsKey(key))
                return null;
            return dict[key];
        }
    }

    /// <summary>
    /// The array is rebuilt from the dictionary, so renamed keys are what gets saved.
    /// </summary>
    public void OnBeforeSerialize()
    {
        Sprites = new SpriteData[dict.Count];
        var index = 0;
        foreach (var item in dict)
        {
            Sprites[index++] = new SpriteData(item.Key, item.Value);
        }
    }

    /// <summary>
    /// Rebuilds the lookup from the array after loading. A blank or repeated key is renamed to
    /// "key" plus its index, or the next free number after it, so the third entry with a blank key
    /// becomes "key2", and the new name is written back.
    /// </summary>
    public void OnAfterDeserialize()
    {
        dict.Clear();
        for (int i = 0; i < Sprites.Length; i++)
        {
            for (int n = i; string.IsNullOrEmpty(Sprites[i].key) || dict.ContainsKey(Sprites[i].key); n++)
                Sprites[i].key = string.Format("key{0}", n);

            dict.Add(Sprites[i].key, Sprites[i].sprite);
        }
    }
}
