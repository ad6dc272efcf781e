/*
 * Binds static methods to exports of a native crypto library and of kernel32. It exposes three
 * groups of calls. The first creates RSA keys and encrypts or decrypts text and hex text. The
 * second works on a cipher that MakeCipherObject creates inside the native library and SetKey or a
 * SetKeyHex variant keys; the Encrypt/Decrypt calls use it and RemoveCipherObject drops it. The
 * third is the Make* calls, which take the cipher name and hex key on every call. The second group
 * passes no handle, so its cipher and key live in the native library and every caller in the
 * process shares them.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace BelvaTra
{
    /// <summary>
    /// P/Invoke declarations for the native CYROVIACrypto.dll. The library is loaded on the first call
    /// to any of its entry points. No CallingConvention is given, so every export is called with
    /// the platform default (StdCall on x86).
    /// </summary>
    public class CYROVIACryptorWrapper
    {
        /// <summary>
        /// ExactSpelling is false and the default CharSet is Ansi, so the runtime also tries the
        /// A-suffixed export. The module handle is an int here, and GetProcAddress takes it in the
        /// same form.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
        private static extern int LoadLibrary([MarshalAs(UnmanagedType.LPStr)]string libraryName);

        [DllImport("kernel32.dll", EntryPoint = "GetLastError")]
        private static extern int GetLastError();

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true)]
        private static extern IntPtr GetProcAddress(int hwnd, string procedureName);

        private const string CRYPTOR_LIB_NAME = "CYROVIACrypto.dll";
        /// <summary>
        /// Cipher names for the cipherName argument of MakeCipherObject and the Make* calls, where
        /// they are marshaled as UTF-16.
        /// </summary>
        public static readonly string CHACHA12 = "ChaCha12";
        public static readonly string TDES = "TripleDes";



        /// <summary>
        /// Wide and ANSI forms of one key-pair call. Each StringBuilder is marshaled as a native
        /// buffer of its Capacity, and text up to the first null is copied back. Both must
        /// therefore have enough capacity before the call.
        /// </summary>
        [DllImport(CRYPTOR_LIB_NAME, EntryPoint = "RSA_initW")]
        public static extern int RSA_initW(int numKeyBits,
	    [MarshalAs(UnmanagedType.LPWStr)]StringBuilder priKey,
	    [MarshalAs(UnmanagedType.LPWStr)]StringBuilder pubKey);

        [DllImport(CRYPTOR_LIB_NAME, EntryPoint = "RSA_initA")]
        public static extern int RSA_initA(int numKeyBits,
	    [MarshalAs(UnmanagedType.LPStr)]StringBuilder priKey,
	    [MarshalAs(UnmanagedType.LPStr)]StringBuilder pubKey);

        [DllImport(CRYPTOR_LIB_NAME, EntryPoint = "RSA_Encrypt")]
        public static extern int RSA_Encrypt([MarshalAs(UnmanagedType.LPStr)]string publicKey,
	    [MarshalAs(UnmanagedType.LPStr)]string decryptString,
	    [MarshalAs(UnmanagedType.LPStr)]StringBuilder encryptString);

        [DllImport(CRYPTOR_LIB_NAME, EntryPoint = "RSA_EncryptHexStr")]
        public static extern int RSA_EncryptHexStr([MarshalAs(UnmanagedType.LPStr)]string publicKey,
	    [MarshalAs(UnmanagedType.LPStr)]string decryptString,
	    [MarshalAs(UnmanagedType.LPStr)]StringBuilder encryptHexString);

        /// <summary>
        /// The ciphertext length is passed as its own argument, next to the string.
        /// </summary>
        [DllImport(CRYPTOR_LIB_NAME, EntryPoint = "RSA_Decrypt")]
        public static extern int RSA_Decrypt([MarshalAs(UnmanagedType.LPStr)]string privateKey,
	    [MarshalAs(UnmanagedType.LPStr)]string encryptString,
	    int encryptStringLength,
	    [MarshalAs(UnmanagedType.LPStr)]StringBuilder decryptString);

        [DllImport(CRYPTOR_LIB_NAME, EntryPoint = "RSA_DecryptHexStr")]
        public static extern int RSA_DecryptHexStr([MarshalAs(UnmanagedType.LPStr)]string privateKey,
	    [MarshalAs(UnmanagedType.LPStr)]string encryptHexString,
	    [MarshalAs(UnmanagedType.LPStr)]StringBuilder decryptString);

        [DllImport(CRYPTOR_LIB_NAME, EntryPoint = "MakeCipherObject")]
        public static extern int MakeCipherObject([MarshalAs(UnmanagedType.LPWStr)]string cipherName);

        [DllImport(CRYPTOR_LIB_NAME, EntryPoint = "RemoveCipherObject")]
        public static extern int RemoveCipherObject();

        /// <summary>
        /// The array is passed as a pointer to its elements. keyLen tells the native side how many
        /// bytes to read, so it must not exceed key.Length.
        /// </summary>
        [DllImport(CRYPTOR_LIB_NAME, EntryPoint = "SetKey")]
        public static extern int SetKey(byte[] key, int keyLen);

        [DllImport(CRYPTOR_LIB_NAME, EntryPoint = "SetKeyHexStr")]
        public static extern int SetKeyHexStr([MarshalAs(UnmanagedType.LPWStr)]string keyHexStr);

        /// <summary>
        /// SetKeyHexStr and SetKeyHexStrW both send the hex text as UTF-16; only this one sends it
        /// as ANSI.
        /// </summary>
        [DllImport(CRYPTOR_LIB_NAME, EntryPoint = "SetKeyHexStrA")]
        public static extern int SetKeyHexStrA([MarshalAs(UnmanagedType.LPStr)]string keyHexStr);

        [DllImport(CRYPTOR_LIB_NAME, EntryPoint = "SetKeyHexStrW")]
        public static extern int SetKeyHexStrW([MarshalAs(UnmanagedType.LPWStr)]string keyHexStr);

        /// <summary>
        /// dest is unmanaged memory that the caller allocates, sizes and frees. Nothing here copies
        /// it back, so the caller reads the output from that pointer.
        /// </summary>
        [DllImport(CRYPTOR_LIB_NAME, EntryPoint = "EncryptString")]
        public static extern int EncryptString([MarshalAs(UnmanagedType.LPWStr)]string src, int srcLen, IntPtr dest);

        [DllImport(CRYPTOR_LIB_NAME, EntryPoint = "EncryptData")]
        public static extern int EncryptData(byte[] src, int srcLen, IntPtr dest);

        /// <summary>
        /// The decrypted text comes back through a UTF-16 StringBuilder, whose Capacity must fit
        /// the output.
        /// </summary>
        [DllImport(CRYPTOR_LIB_NAME, EntryPoint = "DecryptString")]
        public static extern int DecryptString(byte[] src, int srcLen, [MarshalAs(UnmanagedType.LPWStr)]StringBuilder dest);

        [DllImport(CRYPTOR_LIB_NAME, EntryPoint = "DecryptData")]
        public static extern int DecryptData(byte[] src, int srcLen, IntPtr dest);

        /// <summary>
        /// One-shot form: the cipher name and hex key travel with the data. dest follows the same
        /// caller-owned buffer rule as EncryptString.
        /// </summary>
        [DllImport(CRYPTOR_LIB_NAME, EntryPoint = "MakeEncryptString")]
        public static extern int MakeEncryptString([MarshalAs(UnmanagedType.LPWStr)]string cipherName,
	    [MarshalAs(UnmanagedType.LPWStr)]string keyHexStr,
	    [MarshalAs(UnmanagedType.LPWStr)]string src,
	    int srcLen,
	    IntPtr dest);

        [DllImport(CRYPTOR_LIB_NAME, EntryPoint = "MakeEncryptData")]
        public static extern int MakeEncryptData([MarshalAs(UnmanagedType.LPWStr)]string cipherName,
	    [MarshalAs(UnmanagedType.LPWStr)]string keyHexStr,
	    byte[] src,
	    int srcLen,
	    IntPtr dest);

        [DllImport(CRYPTOR_LIB_NAME, EntryPoint = "MakeDecryptString")]
        public static extern int MakeDecryptString([MarshalAs(UnmanagedType.LPWStr)]string cipherName,
	    [MarshalAs(UnmanagedType.LPWStr)]string keyHexStr,
	    byte[] src,
	    int srcLen,
	    [MarshalAs(UnmanagedType.LPWStr)]StringBuilder dest);

        [DllImport(CRYPTOR_LIB_NAME, EntryPoint = "MakeDecryptData")]
        public static extern int MakeDecryptData([MarshalAs(UnmanagedType.LPWStr)]string cipherName,
	    [MarshalAs(UnmanagedType.LPWStr)]string keyHexStr,
	    byte[] src,
	    int srcLen,
	    IntPtr dest);
    }
}
