using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// The save files' format: AES keyed by the SHA-256 of the device key, with a random IV written
/// before the cipher text, all as Base64.
/// </summary>
public static class Encryption
{
    public static string Encrypt(string text, string key)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
            byte[] data = new byte[aes.IV.Length + cipher.Length];
            aes.IV.CopyTo(data, 0);
            cipher.CopyTo(data, aes.IV.Length);
            return Convert.ToBase64String(data);
        }
    }

    public static string Decrypt(string text, string key)
    {
        byte[] data = Convert.FromBase64String(text);
        using (Aes aes = Aes.Create())
        {
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
            int ivLength = aes.BlockSize / 8;
            return Encoding.UTF8.GetString(aes.DecryptCbc(data.AsSpan(ivLength), data.AsSpan(0, ivLength)));
        }
    }
}
