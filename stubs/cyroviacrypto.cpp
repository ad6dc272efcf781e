/*
 * Working replacement for the maker's native crypto library "CYROVIACrypto.dll" (loaded by
 * CYROVIACryptorWrapper through DllImport; Mono finds it as libCYROVIACrypto.so beside
 * BelvaTra.exe). It hands the work on to Botan 2 (Debian's libbotan-2-dev).
 * Only the exports that the program reaches through CryptorHelper are here:
 *  - RSA keys travel as single-line hex of their DER encoding (PKCS#8 private, X.509 public);
 *    RSA encryption uses PKCS#1 v1.5 padding and hex cipher text.
 *  - "ChaCha12" is Botan's ChaCha(12) with the key given as hex and an all-zero nonce: the
 *    output is as long as the input, so every message is enciphered on its own from the same
 *    starting point.
 */
#include <botan/auto_rng.h>
#include <botan/data_src.h>
#include <botan/hex.h>
#include <botan/pkcs8.h>
#include <botan/pubkey.h>
#include <botan/rsa.h>
#include <botan/stream_cipher.h>
#include <botan/x509_key.h>

#include <cstdint>
#include <cstring>
#include <memory>
#include <string>
#include <vector>

namespace {

typedef uint16_t wchar16;  // Mono passes LPWStr as UTF-16 code units

std::string narrow(const wchar16 *text)
{
    std::string result;
    for (size_t i = 0; text && text[i]; i++) result += static_cast<char>(text[i]);
    return result;
}

void write_wide(const std::string &text, wchar16 *dest)
{
    size_t i = 0;
    for (; i < text.size(); i++) dest[i] = static_cast<unsigned char>(text[i]);
    dest[i] = 0;
}

std::unique_ptr<Botan::StreamCipher> make_cipher(const wchar16 *cipherName, const wchar16 *keyHexStr)
{
    if (narrow(cipherName) != "ChaCha12") return nullptr;
    std::unique_ptr<Botan::StreamCipher> cipher = Botan::StreamCipher::create("ChaCha(12)");
    if (!cipher) return nullptr;
    cipher->set_key(Botan::hex_decode(narrow(keyHexStr)));
    const uint8_t nonce[8] = { 0 };
    cipher->set_iv(nonce, sizeof(nonce));
    return cipher;
}

}  // namespace

extern "C" {

int RSA_initW(int numKeyBits, wchar16 *priKey, wchar16 *pubKey)
{
    try {
        Botan::AutoSeeded_RNG rng;
        Botan::RSA_PrivateKey key(rng, static_cast<size_t>(numKeyBits));
        write_wide(Botan::hex_encode(Botan::PKCS8::BER_encode(key)), priKey);
        write_wide(Botan::hex_encode(Botan::X509::BER_encode(key)), pubKey);
        return 1;
    } catch (const std::exception &) {
        return 0;
    }
}

int RSA_EncryptHexStr(const char *publicKey, const char *text, char *encryptHexString)
{
    try {
        Botan::AutoSeeded_RNG rng;
        std::unique_ptr<Botan::Public_Key> key(Botan::X509::load_key(Botan::hex_decode(publicKey)));
        Botan::PK_Encryptor_EME encryptor(*key, rng, "EME-PKCS1-v1_5");
        std::vector<uint8_t> cipherText =
            encryptor.encrypt(reinterpret_cast<const uint8_t *>(text), std::strlen(text), rng);
        std::string hex = Botan::hex_encode(cipherText);
        std::memcpy(encryptHexString, hex.c_str(), hex.size() + 1);
        return static_cast<int>(hex.size());
    } catch (const std::exception &) {
        encryptHexString[0] = 0;
        return 0;
    }
}

int RSA_DecryptHexStr(const char *privateKey, const char *encryptHexString, char *decryptString)
{
    try {
        Botan::AutoSeeded_RNG rng;
        Botan::secure_vector<uint8_t> der = Botan::hex_decode_locked(privateKey);
        Botan::DataSource_Memory source(der);
        std::unique_ptr<Botan::Private_Key> key(Botan::PKCS8::load_key(source));
        Botan::PK_Decryptor_EME decryptor(*key, rng, "EME-PKCS1-v1_5");
        Botan::secure_vector<uint8_t> plain = decryptor.decrypt(Botan::hex_decode(encryptHexString));
        std::memcpy(decryptString, plain.data(), plain.size());
        decryptString[plain.size()] = 0;
        return static_cast<int>(plain.size());
    } catch (const std::exception &) {
        decryptString[0] = 0;
        return 0;
    }
}

int MakeEncryptString(const wchar16 *cipherName, const wchar16 *keyHexStr, const wchar16 *src, int srcLen, uint8_t *dest)
{
    try {
        std::unique_ptr<Botan::StreamCipher> cipher = make_cipher(cipherName, keyHexStr);
        if (!cipher) return 0;
        std::vector<uint8_t> data(static_cast<size_t>(srcLen));
        for (int i = 0; i < srcLen; i++) data[i] = static_cast<uint8_t>(src[i]);
        cipher->cipher(data.data(), dest, data.size());
        return srcLen;
    } catch (const std::exception &) {
        return 0;
    }
}

int MakeDecryptData(const wchar16 *cipherName, const wchar16 *keyHexStr, const uint8_t *src, int srcLen, uint8_t *dest)
{
    try {
        std::unique_ptr<Botan::StreamCipher> cipher = make_cipher(cipherName, keyHexStr);
        if (!cipher) return 0;
        cipher->cipher(src, dest, static_cast<size_t>(srcLen));
        return srcLen;
    } catch (const std::exception &) {
        return 0;
    }
}

}  // extern "C"
