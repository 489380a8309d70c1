/*
 * PlayerPrefs with every value encrypted: the value's text is encrypted with AES (CBC, a fresh IV
 * per write) and signed with HMAC-SHA256, and the Base64 of IV, cipher text and tag is stored under
 * the key itself, so the stored value of a key can be copied elsewhere (the cloud copy) and put
 * back with SetRawValue. Numbers are kept as their invariant text. A value that is missing, altered
 * or not written here reads as the default.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class SecurityPlayerPrefs
{
    private const string PASSPHRASE = "SecurityPlayerPrefs.v1";
    private static readonly byte[] SALT = Encoding.UTF8.GetBytes("soldefen.playerprefs.salt");
    private const int KEY_SIZE = 32;
    private const int IV_SIZE = 16;
    private const int TAG_SIZE = 32;

    private static byte[] aesKey;
    private static byte[] macKey;

    /// <summary>
    /// Derives the AES key and the HMAC key once from the passphrase.
    /// </summary>
    private static void EnsureKeys()
    {
        if (aesKey != null)
        {
            return;
        }
        byte[] derived = Rfc2898DeriveBytes.Pbkdf2(PASSPHRASE, SALT, 10000, HashAlgorithmName.SHA256, KEY_SIZE * 2);
        aesKey = new byte[KEY_SIZE];
        macKey = new byte[KEY_SIZE];
        Buffer.BlockCopy(derived, 0, aesKey, 0, KEY_SIZE);
        Buffer.BlockCopy(derived, KEY_SIZE, macKey, 0, KEY_SIZE);
    }

    private static string Encrypt(string plain)
    {
        EnsureKeys();
        byte[] iv;
        byte[] cipher;
        using (var aes = Aes.Create())
        {
            aes.Key = aesKey;
            aes.GenerateIV();
            iv = aes.IV;
            cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), iv, PaddingMode.PKCS7);
        }

        byte[] data = new byte[IV_SIZE + cipher.Length + TAG_SIZE];
        Buffer.BlockCopy(iv, 0, data, 0, IV_SIZE);
        Buffer.BlockCopy(cipher, 0, data, IV_SIZE, cipher.Length);
        byte[] tag = HMACSHA256.HashData(macKey, new ReadOnlySpan<byte>(data, 0, IV_SIZE + cipher.Length));
        Buffer.BlockCopy(tag, 0, data, IV_SIZE + cipher.Length, TAG_SIZE);
        return Convert.ToBase64String(data);
    }

    /// <summary>
    /// Returns null when the text is not a value written by Encrypt.
    /// </summary>
    private static string Decrypt(string encrypted)
    {
        if (string.IsNullOrEmpty(encrypted))
        {
            return null;
        }
        EnsureKeys();
        try
        {
            byte[] data = Convert.FromBase64String(encrypted);
            int cipherLength = data.Length - IV_SIZE - TAG_SIZE;
            if (cipherLength <= 0 || cipherLength % IV_SIZE != 0)
            {
                return null;
            }
            byte[] tag = HMACSHA256.HashData(macKey, new ReadOnlySpan<byte>(data, 0, IV_SIZE + cipherLength));
            if (!CryptographicOperations.FixedTimeEquals(tag, new ReadOnlySpan<byte>(data, IV_SIZE + cipherLength, TAG_SIZE)))
            {
                return null;
            }
            using (var aes = Aes.Create())
            {
                aes.Key = aesKey;
                byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(data, IV_SIZE, cipherLength), new ReadOnlySpan<byte>(data, 0, IV_SIZE), PaddingMode.PKCS7);
                return Encoding.UTF8.GetString(plain);
            }
        }
        catch (FormatException)
        {
            return null;
        }
        catch (CryptographicException)
        {
            return null;
        }
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, Encrypt(value ?? ""));
    }

    /// <summary>
    /// defaultValue, null included, is returned for a missing key or a stored value that does not
    /// decrypt.
    /// </summary>
    public static string GetString(string key, string defaultValue)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return defaultValue;
        }
        string plain = Decrypt(PlayerPrefs.GetString(key, null));
        return plain ?? defaultValue;
    }

    public static void SetInt(string key, int value)
    {
        SetString(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static int GetInt(string key, int defaultValue)
    {
        int value;
        if (int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
        {
            return value;
        }
        return defaultValue;
    }

    /// <summary>
    /// Kept as decimal text, which GetString returns and UserDataManager.GetLong parses.
    /// </summary>
    public static void SetLong(string key, long value)
    {
        SetString(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static void SetFloat(string key, float value)
    {
        SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public static float GetFloat(string key, float defaultValue)
    {
        float value;
        if (float.TryParse(GetString(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
        {
            return value;
        }
        return defaultValue;
    }

    /// <summary>
    /// Stores an already encrypted value (a stored value copied from this or another key) as it
    /// is, so GetString decrypts it.
    /// </summary>
    public static void SetRawValue(string key, string encrypted)
    {
        PlayerPrefs.SetString(key, encrypted);
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    public static void DeleteAll()
    {
        PlayerPrefs.DeleteAll();
    }
}
