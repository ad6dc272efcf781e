/*
 * Wraps the native calls of CYROVIACryptorWrapper for managed callers. The RSA helpers pass keys
 * and text as strings and get hex results back through StringBuilder buffers. The symmetric
 * helpers allocate unmanaged memory, let the native call write into it, copy back as many bytes as
 * the input had, and then free the block. SetCryptoKey creates a named cipher object and sets its
 * hex key. EncryptString, EncryptData, DecryptString and DecryptData pass no name or key of their
 * own, while the Make* variants pass both with every call.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using CalnoTia;
namespace BelvaTra
{
    public class CryptorHelper
    {
        private static StringBuilder PriKey = new StringBuilder(4096);
        private static StringBuilder PubKey = new StringBuilder(4096);
        /// <summary>
        /// Has the native code fill two 4096-capacity builders and returns their contents as the
        /// private and public key strings.
        /// </summary>
        public static void RSA_Init(int numKeyBits, out string priKey, out string pubKey)
        {
            StringBuilder pri = new StringBuilder(4096);
            StringBuilder pub = new StringBuilder(4096);
            CYROVIACryptorWrapper.RSA_initW(numKeyBits, pri, pub);
            priKey = pri.ToString(0, pri.Length);
            pubKey = pub.ToString(0, pub.Length);

            Console.WriteLine("pri key len:" + pri.Length);

        }

        /// <summary>
        /// Passes the arguments straight through, so the caller must give encString enough capacity
        /// for the hex ciphertext the native call writes.
        /// </summary>
        public static void RSA_Encrypt(string pubKey, string normalString, StringBuilder encString)
        {
            CYROVIACryptorWrapper.RSA_EncryptHexStr(pubKey, normalString, encString);
        }

        public static void RSA_Decrypt(string priKey, string encString, StringBuilder normalString)
        {
            CYROVIACryptorWrapper.RSA_DecryptHexStr(priKey, encString, normalString);
        }


        /// <summary>
        /// The cipher object is created first and its hex key is set afterwards, so the key goes
        /// onto the object just made.
        /// </summary>
        public void SetCryptoKey(string name, string key)
        {
            CYROVIACryptorWrapper.MakeCipherObject(name);
            CYROVIACryptorWrapper.SetKeyHexStrA(key);
        }

        public void removeCryptor()
        {
            CYROVIACryptorWrapper.RemoveCipherObject();
        }

        /// <summary>
        /// Allocates length+1 unmanaged bytes and has the native code process normalString.Length
        /// characters. It copies exactly that many bytes back, so the output length equals the
        /// character count: "ABCD" allocates 5 bytes and returns 4. The block is freed only after
        /// the copy.
        /// </summary>
        public static void EncryptString(string normalString, ref byte[] encData)
        {
            IntPtr _encData = Marshal.AllocHGlobal(normalString.Length + 1);
            CYROVIACryptorWrapper.EncryptString(normalString, normalString.Length, _encData);

            encData = new byte[normalString.Length];
            Marshal.Copy(_encData, encData, 0, normalString.Length);
            Marshal.FreeHGlobal(_encData);
        }

        public static void EncryptData(string normalString, ref byte[] encData)
        {
            // The byte array from CalnoTia.Util.toByteArray, not the character count, sizes the
            // buffers here.
            byte[] normalData = CalnoTia.Util.toByteArray(normalString);
            int normalDataSize = normalData.Length;
            // Marshal.SizeOf of a byte is 1, so ncSize equals normalDataSize: 16 input bytes give
            // a 17-byte allocation and a 16-byte result. An empty array throws at normalData[0].
            int ncSize = Marshal.SizeOf(normalData[0]) * normalDataSize;
            IntPtr _encData = Marshal.AllocHGlobal(ncSize + 1);
            CYROVIACryptorWrapper.EncryptData(normalData, normalDataSize, _encData);

            encData = new byte[normalDataSize];
            Marshal.Copy(_encData, encData, 0, normalDataSize);
            Marshal.FreeHGlobal(_encData);
        }


        public static void DecryptString(byte[] encData, ref string normalString)
        {
            // The builder's capacity of encData.Length+1 is the room the native call gets for the
            // decrypted text.
            StringBuilder _normalString = new StringBuilder(encData.Length+1);
            CYROVIACryptorWrapper.DecryptString(encData, encData.Length, _normalString);

            normalString = _normalString.ToString();
        }

        public static void DecryptData(byte[] encData, ref byte[] normalData)
        {
            // Sized like EncryptData, so the output has exactly encData.Length bytes and an empty
            // array throws at encData[0].
            int ecSize = Marshal.SizeOf(encData[0]) * encData.Length;
            IntPtr _normalData = Marshal.AllocHGlobal(ecSize + 1);
            CYROVIACryptorWrapper.DecryptData(encData, encData.Length, _normalData);

            normalData = new byte[encData.Length];
            Marshal.Copy(_normalData, normalData, 0, encData.Length);
            Marshal.FreeHGlobal(_normalData);
        }




        /// <summary>
        /// Same buffer handling as EncryptString, but the cipher name and key go along with the
        /// data.
        /// </summary>
        public static void MakeEncryptString(string name, string key, string normalString, ref byte[] encData)
        {
            IntPtr _encData = Marshal.AllocHGlobal(normalString.Length+1);
            CYROVIACryptorWrapper.MakeEncryptString(name, key, normalString, normalString.Length, _encData);

            encData = new byte[normalString.Length];
            Marshal.Copy(_encData, encData, 0, normalString.Length);
            Marshal.FreeHGlobal(_encData);
        }

        public static void MakeEncryptData(string name, string key, byte[] normalData, ref byte[] encData)
        {
            int normalDataSize = normalData.Length;
            int ncSize = Marshal.SizeOf(normalData[0])*normalDataSize;
            IntPtr _encData = Marshal.AllocHGlobal(ncSize+1);
            CYROVIACryptorWrapper.MakeEncryptData(name, key, normalData, normalDataSize, _encData);

            encData = new byte[normalDataSize];
            Marshal.Copy(_encData, encData, 0, normalDataSize);
            Marshal.FreeHGlobal(_encData);
        }


        public static void MakeDecryptString(string name, string key, byte[] encData, ref string normalString)
        {
            StringBuilder _normalString = new StringBuilder(encData.Length + 1);
            CYROVIACryptorWrapper.MakeDecryptString(name, key, encData, encData.Length, _normalString);

            normalString = _normalString.ToString();
        }

        public static void MakeDecryptData(string name, string key, byte[] encData, ref byte[] normalData)
        {
            int ecSize = Marshal.SizeOf(encData[0]) * encData.Length;
            IntPtr _normalData = Marshal.AllocHGlobal(ecSize + 1);
            CYROVIACryptorWrapper.MakeDecryptData(name, key, encData, encData.Length, _normalData);

            normalData = new byte[encData.Length];
            Marshal.Copy(_normalData, normalData, 0, encData.Length);
            Marshal.FreeHGlobal(_normalData);
        }


    }
}
