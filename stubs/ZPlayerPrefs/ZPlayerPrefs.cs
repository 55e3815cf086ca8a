// Replacement for the ZPlayerPrefs encrypted-prefs library: PlayerPrefs with key names and values
// encrypted by AES under a key derived (PBKDF2) from a password and a salt.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class ZPlayerPrefs
{
    private const int Iterations = 10000;

    private static byte[] key;

    /// <summary>
    /// Fixed IV for key names, so the same name always encrypts to the same stored key.
    /// </summary>
    private static byte[] nameIV;

    /// <summary>
    /// Derives the key from the password and salt. Calling it again with other arguments switches
    /// to the other key: what was stored under the old one is then out of sight.
    /// </summary>
    public static void Initialize(string password, string salt)
    {
        byte[] derived = Rfc2898DeriveBytes.Pbkdf2(
            Encoding.UTF8.GetBytes(password),
            Encoding.UTF8.GetBytes(salt),
            Iterations,
            HashAlgorithmName.SHA256,
            48);
        key = derived[0..32];
        nameIV = derived[32..48];
    }

    public static bool HasKey(string name)
    {
        return PlayerPrefs.HasKey(EncryptName(name));
    }

    /// <summary>
    /// 0 when the key is missing or its value is not an int.
    /// </summary>
    public static int GetInt(string name)
    {
        int value;
        return int.TryParse(Read(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
    }

    public static void SetInt(string name, int value)
    {
        Write(name, value.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// 0f when the key is missing or its value is not a number.
    /// </summary>
    public static float GetFloat(string name)
    {
        float value;
        return float.TryParse(Read(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f;
    }

    public static void SetFloat(string name, float value)
    {
        Write(name, value.ToString("R", CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// "" when the key is missing.
    /// </summary>
    public static string GetString(string name)
    {
        return Read(name) ?? string.Empty;
    }

    public static void SetString(string name, string value)
    {
        Write(name, value ?? string.Empty);
    }

    private static void Write(string name, string value)
    {
        byte[] iv = RandomNumberGenerator.GetBytes(16);
        byte[] cipher = Encrypt(Encoding.UTF8.GetBytes(value), iv);
        byte[] stored = new byte[iv.Length + cipher.Length];
        iv.CopyTo(stored, 0);
        cipher.CopyTo(stored, iv.Length);
        PlayerPrefs.SetString(EncryptName(name), Convert.ToBase64String(stored));
    }

    /// <summary>
    /// The decrypted value, or null when the key is missing or its value cannot be decrypted.
    /// </summary>
    private static string Read(string name)
    {
        string encryptedName = EncryptName(name);
        if (!PlayerPrefs.HasKey(encryptedName))
        {
            return null;
        }
        try
        {
            byte[] stored = Convert.FromBase64String(PlayerPrefs.GetString(encryptedName));
            byte[] plain;
            using (Aes aes = CreateAes())
            {
                plain = aes.DecryptCbc(stored.AsSpan(16), stored.AsSpan(0, 16), PaddingMode.PKCS7);
            }
            return Encoding.UTF8.GetString(plain);
        }
        catch (Exception e) when (e is FormatException || e is CryptographicException || e is ArgumentException)
        {
            return null;
        }
    }

    private static string EncryptName(string name)
    {
        return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(name), nameIV));
    }

    private static byte[] Encrypt(byte[] plain, byte[] iv)
    {
        using (Aes aes = CreateAes())
        {
            return aes.EncryptCbc(plain, iv, PaddingMode.PKCS7);
        }
    }

    private static Aes CreateAes()
    {
        if (key == null)
        {
            throw new InvalidOperationException("ZPlayerPrefs.Initialize must be called before ZPlayerPrefs is used.");
        }
        Aes aes = Aes.Create();
        aes.Key = key;
        return aes;
    }
}
