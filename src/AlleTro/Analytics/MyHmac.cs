/*
 * Computes an HMAC-SHA256 of a UTF-8 message under a byte key. The key is normalised to one
 * 64-byte block, XORed into inner and outer pad blocks, and the result is two nested SHA-256
 * hashes joined by ConcatArrays. The pad and key buffers and the hasher are static, so every call
 * reuses the same arrays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

namespace AlleTro.Analytics
{
    public class MyHMAC : MonoBehaviour
    {
        static int blocksize = 64;
        static byte[] opadKeySet = new byte[blocksize];
        static byte[] ipadKeySet = new byte[blocksize];
        static byte[] keyByte = new byte[blocksize];
        static byte[] firstHash = new byte[32]; //For SHA256
        static byte[] resultHash = new byte[32];//For SHA256
        public static SHA256Managed sha256 = new SHA256Managed();

        public static byte[] hmac(byte[] key, string message)
        {
            byte[] messageByte = System.Text.Encoding.UTF8.GetBytes(message);

            Array.Clear(opadKeySet, 0, blocksize);
            Array.Clear(ipadKeySet, 0, blocksize);

            // Keys are normalised to 64 bytes. A 100-byte key is hashed to 32 bytes and then
            // zero-padded to 64, while a 64-byte key is used as it is. A null key throws at
            // key.Length.
            if (key.Length > blocksize)
            {
                key = sha256.ComputeHash(key);
            }
            if (key.Length < blocksize)
            {
                Array.Clear(keyByte, 0, blocksize);
                key.CopyTo(keyByte, 0);
                key = keyByte;
            }

            // After normalisation, key.Length is always 64, so every pad byte is written.
            for (int i = 0; i < key.Length; i++)
            {
                // 0x5C and 0x36 are the standard HMAC outer and inner pad bytes.
                opadKeySet[i] = (byte)(key[i] ^ 0x5C);
                ipadKeySet[i] = (byte)(key[i] ^ 0x36);
            }

            Array.Clear(firstHash, 0, firstHash.Length);
            Array.Clear(resultHash, 0, resultHash.Length);

            //Perform HMAC algorithm: ComputeHash(opadKey + ComputeHash(ipadKey + message))
            firstHash  = sha256.ComputeHash(ConcatArrays(ipadKeySet, messageByte));
            resultHash = sha256.ComputeHash(ConcatArrays(opadKeySet, firstHash));

            return resultHash;
        }


        public static T[] ConcatArrays<T>(T[] array1, T[] array2)
        {
            // Returns a new array of array1 followed by array2. For example, a 64-byte pad and a
            // 5-byte message give 69 bytes.
            T[] new_array = new T[array1.Length + array2.Length];
            Array.Copy(array1, 0, new_array, 0, array1.Length);
            Array.Copy(array2, 0, new_array, array1.Length, array2.Length);
            return new_array;
        }
    }
}
