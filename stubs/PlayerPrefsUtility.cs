// Stand-in for the PlayerPrefsUtility plug-in (third-party): encrypted values over PlayerPrefs. The key is hashed
// and the value encrypted with AES-GCM, so no saved value can be read or edited as plain text.
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class PlayerPrefsUtility {
    static readonly byte[] secret = SHA256.HashData(Encoding.UTF8.GetBytes("PlayerPrefsUtility secret"));

    public static void SetEncryptedInt(string key, int value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
    public static void SetEncryptedFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));
    public static void SetEncryptedString(string key, string value) => Set(key, value);

    public static int GetEncryptedInt(string key, int defaultValue) =>
        int.TryParse(Get(key), CultureInfo.InvariantCulture, out int value) ? value : defaultValue;

    public static float GetEncryptedFloat(string key, float defaultValue) =>
        float.TryParse(Get(key), CultureInfo.InvariantCulture, out float value) ? value : defaultValue;

    public static string GetEncryptedString(string key, string defaultValue) => Get(key) ?? defaultValue;

    static string Hash(string key) => Convert.ToBase64String(HMACSHA256.HashData(secret, Encoding.UTF8.GetBytes(key)));

    static void Set(string key, string value) {
        byte[] plain = Encoding.UTF8.GetBytes(value), data = new byte[28 + plain.Length];
        RandomNumberGenerator.Fill(data.AsSpan(0, 12));
        using var aes = new AesGcm(secret, 16);
        aes.Encrypt(data.AsSpan(0, 12), plain, data.AsSpan(28), data.AsSpan(12, 16));
        PlayerPrefs.SetString(Hash(key), Convert.ToBase64String(data));
    }

    static string Get(string key) {
        try {
            byte[] data = Convert.FromBase64String(PlayerPrefs.GetString(Hash(key), ""));
            if (data.Length < 28) return null;
            byte[] plain = new byte[data.Length - 28];
            using var aes = new AesGcm(secret, 16);
            aes.Decrypt(data.AsSpan(0, 12), data.AsSpan(28), data.AsSpan(12, 16), plain);
            return Encoding.UTF8.GetString(plain);
        } catch (Exception e) when (e is CryptographicException or FormatException) {
            return null;
        }
    }
}
