/*
 * Builds and checks salted hashes returned as Base64 text. ComputeHash appends salt bytes to the
 * UTF-8 text, hashes it with the named algorithm (MD5 when the name is null or unknown), then
 * appends the same salt to the digest. VerifyHash splits the salt off a stored value using the
 * algorithm's digest length, recomputes with that salt and compares the strings.
 */
using System;
using System.Text;
using System.Security.Cryptography;

public class SimpleHash
{
    public SimpleHash()
    {
    }

    public static string ComputeHash(string plainText, string hashAlgorithm, byte[] saltBytes)
    {
        if (saltBytes == null)
        {
            // With no salt given, 4 to 7 random non-zero bytes are made, since Next excludes its
            // upper bound.
            int minSaltSize = 4;
            int maxSaltSize = 8;
            System.Random random = new System.Random();
            int saltSize = random.Next(minSaltSize, maxSaltSize);
            saltBytes = new byte[saltSize];
            RNGCryptoServiceProvider rngCryptoServiceProvider = new RNGCryptoServiceProvider();
            rngCryptoServiceProvider.GetNonZeroBytes(saltBytes);
        }
        byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
        // The hash input is the text bytes followed by the salt bytes, e.g. 5 text bytes and 4
        // salt bytes give 9.
        byte[] array = new byte[plainTextBytes.Length + saltBytes.Length];
        for (int i = 0; i < plainTextBytes.Length; i++)
        {
            array[i] = plainTextBytes[i];
        }
        for (int j = 0; j < saltBytes.Length; j++)
        {
            array[plainTextBytes.Length + j] = saltBytes[j];
        }
        if (hashAlgorithm == null)
        {
            hashAlgorithm = string.Empty;
        }
        HashAlgorithm hash;
        switch (hashAlgorithm.ToUpper())
        {
            case "SHA1":
                hash = new SHA1Managed();
                break;
            case "SHA256":
                hash = new SHA256Managed();
                break;
            case "SHA384":
                hash = new SHA384Managed();
                break;
            case "SHA512":
                hash = new SHA512Managed();
                break;
            default:
                hash = new MD5CryptoServiceProvider();
                break;
        }
        byte[] hashBytes = hash.ComputeHash(array);
        // The salt is kept after the digest so VerifyHash can recover it; SHA256 puts 32 digest
        // bytes first.
        byte[] array3 = new byte[hashBytes.Length + saltBytes.Length];
        for (int k = 0; k < hashBytes.Length; k++)
        {
            array3[k] = hashBytes[k];
        }
        for (int l = 0; l < saltBytes.Length; l++)
        {
            array3[hashBytes.Length + l] = saltBytes[l];
        }
        string result = Convert.ToBase64String(array3);
        return result;
    }

    public static bool VerifyHash(string plainText, string hashAlgorithm, string hashValue)
    {
        byte[] hashBytes = Convert.FromBase64String(hashValue);
        if (hashAlgorithm == null)
        {
            hashAlgorithm = string.Empty;
        }
        int num;
        switch (hashAlgorithm.ToUpper())
        {
            case "SHA1":
                num = 160;
                break;
            case "SHA256":
                num = 256;
                break;
            case "SHA384":
                num = 384;
                break;
            case "SHA512":
                num = 512;
                break;
            default:
                num = 128;
                break;
        }
        // Digest length in bytes, and everything after it is salt, e.g. a 36-byte SHA256 value
        // leaves 4 salt bytes.
        int num2 = num / 8;
        if (hashBytes.Length < num2)
        {
            return false;
        }
        byte[] array = new byte[hashBytes.Length - num2];
        for (int i = 0; i < array.Length; i++)
        {
            array[i] = hashBytes[num2 + i];
        }
        // An empty salt array is passed rather than null, so no random salt is made; the
        // recomputed Base64 must match exactly.
        string strB = ComputeHash(plainText, hashAlgorithm, array);
        return hashValue == strB;
    }
}
