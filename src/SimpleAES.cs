/*
 * Encrypts text with RC2 in CBC mode and Base64-encodes it, and decrypts by trying RC2 and AES in
 * an order set by a text prefix. Encrypt(string) UTF-8 encodes the text, runs Encrypt(byte[]),
 * then adds the prefix unless serverEnc is set. Decrypt strips the prefix and tries RC2 first if
 * it was there, otherwise AES first; it falls back to the other cipher and returns null when both
 * fail. Each call builds a fresh transform into the shared encryptor/decryptor fields, and
 * Transform streams the bytes through it.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using UnityEngine;

public class SimpleAES
{
    /// <summary>
    /// Added by Encrypt(string) when serverEnc is false; Decrypt uses it to choose RC2 first.
    /// </summary>
    private const string NEW_ENCRYPTION_PREFIX = "CRIMSON";
    private const int USA_KEY_LENGTH = 5;


    // Encryptor object for the Encryption algorithm.

    ICryptoTransform encryptor;
    ICryptoTransform decryptor;
    // UTF8Encoding object to provide the original values in Unicode.

    UTF8Encoding encoder;
    private bool serverEnc;

    private static byte[] AESKey = new byte[32];
    /// <summary>
    /// The instance key refers to the same static array as AESKey rather than a copy; AES pairs it
    /// with this 16-byte vector, one AES block.
    /// </summary>
    private byte[] key = AESKey,
        vector = { 77, 18, 121, 177, 23, 201, 209, 32, 99, 191, 89, 164, 159, 0, 225, 7 };
    private static byte[] AESvector = { 77, 18, 121, 177, 23, 201, 209, 32, 99, 191, 89, 164, 159, 0, 225, 7 };

    /// <summary>
    /// Eight bytes, one RC2 block, as CBC needs a block-sized IV.
    /// </summary>
    private byte[] vectorUsa = { 77, 18, 121, 177, 23, 201, 209, 32 };
    private byte[] keyUsa;
            
    RijndaelManaged rm;

    RC2CryptoServiceProvider rc2crypto;

    public SimpleAES()
    {
        // The RC2 key is the first five bytes of AESKey, that is 40 bits.
        keyUsa = new byte[USA_KEY_LENGTH];
        for (int i = 0; i < USA_KEY_LENGTH; i++)
        {
            keyUsa[i] = AESKey[i];
        }

        rm = new RijndaelManaged();
        rc2crypto = new RC2CryptoServiceProvider();
        rc2crypto.Mode = CipherMode.CBC;
        //RijndaelManaged object used to decrypt the data.

        //UTF8Encoding object used to translate the original string into a byte array.
        encoder = new UTF8Encoding();

    }

    /// <summary>
    /// Sets padding for both ciphers at once. The parameterless constructor keeps the library
    /// default padding and serverEnc false.
    /// </summary>
    public SimpleAES(PaddingMode paddingMode, bool serverEnc)
        : this()
    {
        rc2crypto.Padding = paddingMode;
        rm.Padding = paddingMode;
        this.serverEnc = serverEnc;
    }

    public string Encrypt(string unencrypted)
    {
        var utf = encoder.GetBytes(unencrypted);
        var encryptRes = Encrypt(utf);
        var result = Convert.ToBase64String(encryptRes);

        if (!serverEnc)
        {
            result = NEW_ENCRYPTION_PREFIX + result;
        }

        return result;
    }

    public string Decrypt(string encrypted)
    {
        string result = null;

        // Remove drops exactly the prefix length so the rest is plain Base64.
        if (encrypted.StartsWith(NEW_ENCRYPTION_PREFIX))
        {
            encrypted = encrypted.Remove(0, NEW_ENCRYPTION_PREFIX.Length);

            try
            {
                // Any exception, whether bad Base64 or padding rejected at the final block, moves
                // on to AES with the same input; failures are only logged.
                result = encoder.GetString(DecryptRC2(Convert.FromBase64String(encrypted)));
            }
            catch(Exception e)
            {
                UnityEngine.Debug.LogWarning("Decryption error in RC2 " + e.Message + " trying AES");
                try
                {
                    result = encoder.GetString(DecryptAES(Convert.FromBase64String(encrypted)));
                }
                catch (Exception ex)
                {
                    result = null;
                    UnityEngine.Debug.LogWarning("Decryption error in AES after RC2 " + ex.Message);
                }
            }

        }
        else
        {
            try
            {
                // Unprefixed input is tried as AES first, then RC2, mirroring the branch above.
                result = encoder.GetString(DecryptAES(Convert.FromBase64String(encrypted)));
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("Decryption Error in AES " + e.Message + " trying RC2");
                try
                {
                    result = encoder.GetString(DecryptRC2(Convert.FromBase64String(encrypted)));
                }
                catch (Exception ex)
                {
                    result = null;
                    UnityEngine.Debug.LogWarning("Decryption Error in RC2 afetr AES " + ex.Message);
                }
                
            }
        }

        

        return result;
    }

    public byte[] Encrypt(byte[] buffer)
    {

        // Encryption only uses RC2; AES appears only on the decrypt side. On an exception this
        // returns null after logging.
        encryptor = rc2crypto.CreateEncryptor(keyUsa, vectorUsa);

        byte[] result = null;
        try
        {
            result = Transform(buffer, encryptor);
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogWarning("Encryptor Fatal Error !!!! : " + ex.Message);
        }

        return result;
    }

    byte[] DecryptRC2(Byte[] buffer)
    {
        byte[] res = null;
        decryptor = rc2crypto.CreateDecryptor(keyUsa, vectorUsa);
        res = Transform(buffer, decryptor);

        return res;
    }

    byte[] DecryptAES(Byte[] buffer)
    {
        decryptor = rm.CreateDecryptor(key, vector);
        return Transform(buffer, decryptor);
    }

    /// <summary>
    /// Writes the whole buffer through a CryptoStream over a MemoryStream. FlushFinalBlock adds or
    /// strips padding, which is where a wrong key or corrupted data usually throws.
    /// MemoryStream.ToArray still returns the bytes after the using block has closed the stream.
    /// </summary>
    protected byte[] Transform(byte[] buffer, ICryptoTransform transform)
    {
        MemoryStream stream = new MemoryStream();
        using (CryptoStream cs = new CryptoStream(stream, transform, CryptoStreamMode.Write))
        {
            cs.Write(buffer, 0, buffer.Length);
            cs.FlushFinalBlock();
        }
        return stream.ToArray();
    }
}
