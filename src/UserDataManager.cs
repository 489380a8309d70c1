/*
 * Reads and writes typed values through SecurityPlayerPrefs, keeping one static cache dictionary
 * per type so each key is loaded from storage at most once until it is invalidated or the cache is
 * cleared. Setters write storage first, then update the cache, then fire the key's generic
 * listener and, for int and float, the typed listener as well. GetUniqueID builds a player ID once
 * and persists it under KEY_UNIQUE_ID. The nested _Int, _Long, _Float, _Bool and _Bool2D classes
 * turn a format-string key into indexed properties, so slot 3 of "stage_{0}" reads the key
 * "stage_3".
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UserDataManager
{
    public const string KEY_UNIQUE_ID = "soldefen_unique_id";

    /// <summary>
    /// Each type has its own cache, so one key can sit in several caches at once if it is read as
    /// different types; Invalidate checks all six.
    /// </summary>
    private static Dictionary<string, bool> cacheBool = new Dictionary<string, bool>();
    private static Dictionary<string, int> cacheInt = new Dictionary<string, int>();
    private static Dictionary<string, long> cacheLong = new Dictionary<string, long>();
    private static Dictionary<string, string> cacheString = new Dictionary<string, string>();
    private static Dictionary<string, float> cacheFloat = new Dictionary<string, float>();
    private static Dictionary<string, double> cacheDouble = new Dictionary<string, double>();

		/// <summary>
		/// Overwritten on every call to GetUniqueID, so it only holds the value most recently
		/// returned.
		/// </summary>
		private static string uniqueID = null;
		/// <summary>
		/// Reads the stored ID through the string cache, and only when it is empty builds one from
		/// the system language followed by hex of the seconds since the Unix epoch, the play time
		/// in microseconds and a random number below 1,000,000,000. For example, English,
		/// 1700000000 seconds, Time.time 0.5 and random 255 give "English6553F1007A120FF". The ID
		/// is then stored and saved at once so it survives a restart.
		/// </summary>
		public static string GetUniqueID()
		{			
				uniqueID = GetString(UserDataManager.KEY_UNIQUE_ID, "");
				
				if (uniqueID.Length == 0)
				{
						System.Random random = new System.Random();
						// Unix epoch in UTC; subtracting it from UtcNow gives seconds since 1970,
						// which Convert.ToInt64 rounds to a whole number.
						DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
						double secondsSinceEpoch = (System.DateTime.UtcNow - unixEpoch).TotalSeconds;

						uniqueID = Application.systemLanguage + string.Format("{0:X}", Convert.ToInt64(secondsSinceEpoch)) 
						+ string.Format("{0:X}", Convert.ToInt64(Time.time*1000000)) 
						+ string.Format("{0:X}", random.Next(1000000000));
						
						Debug.Log("Generated Unique ID: " + uniqueID);
						// SetString also caches the new ID and fires any listener registered on
						// KEY_UNIQUE_ID.
						UserDataManager.SetString(UserDataManager.KEY_UNIQUE_ID, uniqueID);

						SecurityPlayerPrefs.Save();
				}
			
				return uniqueID;		
		}

    /// <summary>
    /// Drops the key from every cache that holds it and immediately re-reads it from storage with
    /// that type's one-argument getter, so the cache matches storage again. The re-read uses the
    /// getter's own default (0, "", false), not any default passed earlier. Keys that were never
    /// cached stay uncached.
    /// </summary>
    public static void Invalidate(string key)
    {
        if (cacheBool.ContainsKey(key))
        {
            cacheBool.Remove(key);
            GetBool(key);
        }
        if (cacheInt.ContainsKey(key))
        {
            cacheInt.Remove(key);
            GetInt(key);
        }
        if (cacheLong.ContainsKey(key))
        {
            cacheLong.Remove(key);
            GetLong(key);
        }
        if (cacheString.ContainsKey(key))
        {
            cacheString.Remove(key);
            GetString(key);
        }
        if (cacheFloat.ContainsKey(key))
        {
            cacheFloat.Remove(key);
            GetFloat(key);
        }
        if (cacheDouble.ContainsKey(key))
        {
            cacheDouble.Remove(key);
            GetDouble(key);
        }
    }

    /// <summary>
    /// Only forgets cached values; storage and registered listeners are untouched, and the next get
    /// reloads from storage.
    /// </summary>
    public static void ClearCache()
    {
        cacheBool.Clear();
        cacheInt.Clear();
        cacheLong.Clear();
        cacheString.Clear();
        cacheFloat.Clear();
        cacheDouble.Clear();
    }

    /// <summary>
    /// The cache is cleared as well as storage so no cached value outlives the wipe; listeners are
    /// not notified and stay registered.
    /// </summary>
    public static void Reset()
    {
        ClearCache();
        SecurityPlayerPrefs.DeleteAll();
        SecurityPlayerPrefs.Save();
    }

    public delegate void OnValueChanged(object value);

    /// <summary>
    /// One multicast delegate per key, fired by every setter with the value boxed as object.
    /// </summary>
    private static Dictionary<string, OnValueChanged> callbacks = new Dictionary<string, OnValueChanged>();

    /// <summary>
    /// The key is first mapped to null so += has an entry to combine onto; adding the same handler
    /// twice makes it run twice per change.
    /// </summary>
    public static void AddValueChangedHandler(string key, OnValueChanged callback)
    {
        if (!callbacks.ContainsKey(key))
        {
            callbacks.Add(key, null);
        }
        callbacks[key] += callback;
    }

    /// <summary>
    /// Unknown keys are ignored; removing the last handler leaves the key mapped to null, which
    /// Callback skips.
    /// </summary>
    public static void RemoveValueChangedHandler(string key, OnValueChanged callback)
    {
        if (!callbacks.ContainsKey(key))
        {
            return;
        }
        callbacks[key] -= callback;
    }

    /// <summary>
    /// Replaces every handler for the key with this one; passing null silences the key.
    /// </summary>
    public static void SetValueChangedHandler(string key, OnValueChanged callback)
    {
        if (!callbacks.ContainsKey(key))
        {
            callbacks.Add(key, null);
        }
        callbacks[key] = callback;
    }

    /// <summary>
    /// Handlers run synchronously in the order they were added; an exception from one propagates
    /// out of the setter after storage and cache are already updated.
    /// </summary>
    private static void Callback(string key, System.Object value)
    {
        if (callbacks.ContainsKey(key) && callbacks[key] != null)
            callbacks[key](value);
    }

    public delegate void OnIntValueChanged(int value);

    /// <summary>
    /// Only SetInt fires these, right after the generic listener.
    /// </summary>
    private static Dictionary<string, OnIntValueChanged> callbacksInt = new Dictionary<string, OnIntValueChanged>();

    public static void AddIntValueChangedHandler(string key, OnIntValueChanged callback)
    {
        if (!callbacksInt.ContainsKey(key))
        {
            callbacksInt.Add(key, null);
        }
        callbacksInt[key] += callback;
    }

    public static void RemoveIntValueChangedHandler(string key, OnIntValueChanged callback)
    {
        if (!callbacksInt.ContainsKey(key))
        {
            return;
        }
        callbacksInt[key] -= callback;
    }

    public static void SetIntValueChangedHandler(string key, OnIntValueChanged callback)
    {
        if (!callbacksInt.ContainsKey(key))
        {
            callbacksInt.Add(key, null);
        }
        callbacksInt[key] = callback;
    }

    private static void CallbackInt(string key, int value)
    {
        if (callbacksInt.ContainsKey(key) && callbacksInt[key] != null)
            callbacksInt[key](value);
    }

    public delegate void OnFloatValueChanged(float value);

    /// <summary>
    /// Only SetFloat fires these, right after the generic listener.
    /// </summary>
    private static Dictionary<string, OnFloatValueChanged> callbacksFloat = new Dictionary<string, OnFloatValueChanged>();

    public static void AddFloatValueChangedHandler(string key, OnFloatValueChanged callback)
    {
        if (!callbacksFloat.ContainsKey(key))
        {
            callbacksFloat.Add(key, null);
        }
        callbacksFloat[key] += callback;
    }

    public static void RemoveFloatValueChangedHandler(string key, OnFloatValueChanged callback)
    {
        if (!callbacksFloat.ContainsKey(key))
        {
            return;
        }
        callbacksFloat[key] -= callback;
    }

    /// <summary>
    /// Same replace-all behavior as SetValueChangedHandler, for float listeners.
    /// </summary>
    public static void SetFlaotValueChangedHandler(string key, OnFloatValueChanged callback)
    {
        if (!callbacksFloat.ContainsKey(key))
        {
            callbacksFloat.Add(key, null);
        }
        callbacksFloat[key] = callback;
    }

    private static void CallbackFloat(string key, float value)
    {
        if (callbacksFloat.ContainsKey(key) && callbacksFloat[key] != null)
            callbacksFloat[key](value);
    }

    public static int GetInt(string key)
    {
        return GetInt(key, 0);
    }

    /// <summary>
    /// On a cache miss the stored value, or defaultValue when storage has none, is cached; later
    /// calls return that cached value even if a different default is passed.
    /// </summary>
    public static int GetInt(string key, int defaultValue)
    {
        if (!cacheInt.ContainsKey(key))
        {
            cacheInt[key] = SecurityPlayerPrefs.GetInt(key, defaultValue);
        }
        return cacheInt[key];
    }

    /// <summary>
    /// Storage is written before the cache and listeners, so a listener that reads the key back
    /// sees the new value. Listeners fire even when the value is unchanged.
    /// </summary>
    public static void SetInt(string key, int value)
    {
        SecurityPlayerPrefs.SetInt(key, value);
        cacheInt[key] = value;
        Callback(key, value);
        CallbackInt(key, value);
    }

    public static float GetFloat(string key)
    {
        return GetFloat(key, 0.0f);
    }

    public static float GetFloat(string key, float defaultValue)
    {
        if (!cacheFloat.ContainsKey(key))
        {
            cacheFloat[key] = SecurityPlayerPrefs.GetFloat(key, defaultValue);
        }
        return cacheFloat[key];
    }

    public static void SetFloat(string key, float value)
    {
        SecurityPlayerPrefs.SetFloat(key, value);
        cacheFloat[key] = value;
        Callback(key, value);
        CallbackFloat(key, value);
    }

    public static string GetString(string key)
    {
        return GetString(key, "");
    }

    /// <summary>
    /// A missing key caches defaultValue, which is how GetUniqueID sees an empty string before any
    /// ID exists.
    /// </summary>
    public static string GetString(string key, string defaultValue)
    {
        if (!cacheString.ContainsKey(key))
        {
            cacheString[key] = SecurityPlayerPrefs.GetString(key, defaultValue);
        }
        return cacheString[key];
    }

    public static void SetString(string key, string value)
    {
        SecurityPlayerPrefs.SetString(key, value);
        cacheString[key] = value;
        Callback(key, value);
    }
    
    public static bool GetBool(string key)
    {
        return GetBool(key, false);
    }
    public static bool GetBool(string key, bool defaultValue)
    {
        if (!cacheBool.ContainsKey(key))
        {
            // Bools are stored as ints, 1 for true and 0 for false; any stored value other than 1
            // reads as false.
            cacheBool[key] = SecurityPlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
        }
        return cacheBool[key];
    }

    public static void SetBool(string key, bool value)
    {
        SecurityPlayerPrefs.SetInt(key, value ? 1 : 0);
        cacheBool[key] = value;
        Callback(key, value);
    }

    public static long GetLong(string key)
    {
        return GetLong(key, 0);
    }

    /// <summary>
    /// Read as text and parsed with Int64.Parse; the default is passed as its decimal text so a
    /// missing key yields defaultValue. Text that is not a whole number makes Parse throw.
    /// </summary>
    public static long GetLong(string key, long defaultValue)
    {
        if (!cacheLong.ContainsKey(key))
        {
            cacheLong[key] = Int64.Parse(SecurityPlayerPrefs.GetString(key, defaultValue.ToString()));
        }
        return cacheLong[key];
    }

    public static void SetLong(string key, long value)
    {
        SecurityPlayerPrefs.SetLong(key, value);
        cacheLong[key] = value;
        Callback(key, value);
    }

    public static double GetDouble(string key)
    {
        // The float literal 0f widens to the double 0.
        return GetDouble(key, 0f);
    }

    /// <summary>
    /// Stored as text by SetDouble via value.ToString() and parsed back with Double.Parse, both in
    /// the current culture's format.
    /// </summary>
    public static double GetDouble(string key, double defaultValue)
    {
        if (!cacheDouble.ContainsKey(key))
        {
            cacheDouble[key] = Double.Parse(SecurityPlayerPrefs.GetString(key, defaultValue.ToString()));
        }
        return cacheDouble[key];
    }

    public static void SetDouble(string key, double value)
    {
        SecurityPlayerPrefs.SetString(key, value.ToString());
        cacheDouble[key] = value;
        Callback(key, value);
    }

    /// <summary>
    /// key is a composite format string; GetKey fills {0} with the index, so "score_{0}" with index
    /// 2 gives "score_2", while a key without {0} maps every index to the same stored key.
    /// </summary>
    public class _Object
    {
        public string key;
        public string GetKey(int index)
        {
            return String.Format(key, index);
        }
    }

    public class _Int : _Object
    {
        public int DefaultValue;

        public _Int(string key, int defaultValue = 0)
        {
            this.key = key;
            this.DefaultValue = defaultValue;
        }

        /// <summary>
        /// Goes through the cached getters and setters, so assigning an element fires the key's
        /// listeners like a direct SetInt.
        /// </summary>
        public int this[int index]
        {
            get { return UserDataManager.GetInt(this.GetKey(index), DefaultValue); }
            set { UserDataManager.SetInt(this.GetKey(index), value); }
        }
    }

    public class _Long : _Object
    {
        public long DefaultValue;

        public _Long(string key, long defaultValue = 0)
        {
            this.key = key;
            this.DefaultValue = defaultValue;
        }

        public long this[int index]
        {
            get { return UserDataManager.GetLong(this.GetKey(index), DefaultValue); }
            set { UserDataManager.SetLong(this.GetKey(index), value); }
        }
    }

    public class _Float : _Object
    {
        public float DefaultValue;

        public _Float(string key, float defaultValue = 0)
        {
            this.key = key;
            this.DefaultValue = defaultValue;
        }
        public float this[int index]
        {
            get { return UserDataManager.GetFloat(this.GetKey(index), DefaultValue); }
            set { UserDataManager.SetFloat(this.GetKey(index), value); }
        }
    }


    public class _Bool : _Object
    {
        public bool DefaultValue;

        public _Bool(string key, bool defaultValue = false)
        {
            this.key = key;
            this.DefaultValue = defaultValue;
        }
        public bool this[int index]
        {
            get { return UserDataManager.GetBool(this.GetKey(index), DefaultValue); }
            set { UserDataManager.SetBool(this.GetKey(index), value); }
        }
    }

    /// <summary>
    /// Lazily grows a list of _Bool rows whose keys are the base key plus "_" and the row number
    /// padded to two digits: first asking for index 3 of "lv" creates rows "lv_00" to "lv_03". Rows
    /// past 99 get three digits, e.g. "lv_100".
    /// </summary>
    public class _Bool2D : _Object
    {
        private int size = 0;

        private List<_Bool> list = new List<_Bool>();
        public _Bool2D(string key)
        {
            this.key = key;
        }

        public _Bool this[int index]
        {
            get
            {
                while (size <= index)
                {
                    list.Add(new _Bool(key + "_" + size.ToString("00"), false));
                    size++;
                }
                return list[index];
            }
        }
    }
}
