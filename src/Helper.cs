/*
 * Encrypts and decrypts strings with a text key using Rijndael in ECB mode with PKCS7 padding. The
 * ciphertext is carried as Base64, and Decrypt reverses Encrypt only with the same key.
 */
using System;
using System.Text;
using System.Security.Cryptography;


public class Helper
{
    public static string Encrypt(string toEncrypt, string key)
    {
        // The key's UTF-8 bytes are used directly, so they must total 16, 24 or 32 bytes or
        // assigning Key throws.
        byte[] keyArray = UTF8Encoding.UTF8.GetBytes(key);
        byte[] toEncryptArray = UTF8Encoding.UTF8.GetBytes(toEncrypt);

        var rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        // ECB takes no IV. PKCS7 always adds 1 to 16 bytes, so 5 bytes of text become one 16-byte
        // block and 16 bytes become 32.
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;

        var cTransform = rDel.CreateEncryptor();
        var resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
        return Convert.ToBase64String(resultArray, 0, resultArray.Length);
    }
    public static string Decrypt(string toDecrypt, string key)
    {
        byte[] keyArray = UTF8Encoding.UTF8.GetBytes(key);
        // Input that is not Base64 throws FormatException, and a wrong key usually fails on
        // padding removal with CryptographicException.
        byte[] toDecryptArray = Convert.FromBase64String(toDecrypt);

        var rDel = new RijndaelManaged();
        rDel.Key = keyArray;
        rDel.Mode = CipherMode.ECB;
        rDel.Padding = PaddingMode.PKCS7;
       
        var cTransform = rDel.CreateDecryptor();
        var resultArray = cTransform.TransformFinalBlock(toDecryptArray, 0, toDecryptArray.Length);
        return UTF8Encoding.UTF8.GetString(resultArray);
    }

}
