// Stands for the Android billing plugin's signature check (AndroidIAPSecurity): a real SHA1-with-RSA
// check of the purchase data against the store's base64 public key. A key that is no valid public key
// never verifies.
using System;
using System.Security.Cryptography;
using System.Text;

public static class AndroidIAPSecurity
{
    public static bool Verify(string json, string signature, string base64PublicKey)
    {
        try
        {
            using (var rsa = RSA.Create())
            {
                rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(base64PublicKey), out _);
                return rsa.VerifyData(Encoding.UTF8.GetBytes(json), Convert.FromBase64String(signature),
                    HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
            }
        }
        catch (Exception)
        {
            return false;
        }
    }
}
