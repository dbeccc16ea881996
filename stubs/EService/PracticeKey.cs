// Stand-in for the eService's end-to-end encryption on the practice's side: the practice's brainpoolP256r1 key
// handed out by getParticipant, the ECDH session key (SHA-256 of the shared x coordinate) and the AES payload
// format (00 00 00 01 | AES-ECB(IV) | AES-CBC(IV, PKCS7(text))) that EServiceConnection uses in both directions.
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;

using Org.BouncyCastle.Asn1.TeleTrust;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Agreement;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities;
using Org.BouncyCastle.X509;

namespace EService
{
    public sealed class PracticeKey
    {
        private readonly ECPrivateKeyParameters privateKey;
        private readonly ConcurrentDictionary<string, byte[]> sessionKeys = new ConcurrentDictionary<string, byte[]>();

        public PracticeKey()
        {
            var generator = new ECKeyPairGenerator("ECDH");
            generator.Init(new ECKeyGenerationParameters(TeleTrusTObjectIdentifiers.BrainpoolP256R1, new SecureRandom()));
            AsymmetricCipherKeyPair pair = generator.GenerateKeyPair();
            privateKey = (ECPrivateKeyParameters)pair.Private;
            PublicKeyBase64 = Convert.ToBase64String(SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(pair.Public).GetEncoded());
        }

        /// <summary>Base64 of the DER SubjectPublicKeyInfo (named curve) of the practice's public key.</summary>
        public string PublicKeyBase64 { get; }

        /// <summary>Session key for the client key sent with a pushRequest (base64 X.509 SubjectPublicKeyInfo).</summary>
        public byte[] SessionKey(string clientPublicKeyBase64)
        {
            return sessionKeys.GetOrAdd(clientPublicKeyBase64, key =>
            {
                var clientKey = PublicKeyFactory.CreateKey(Convert.FromBase64String(key)) as ECPublicKeyParameters;
                if (clientKey == null)
                    throw new CryptoException("The client key is no EC key.");
                // The client's key carries the curve as explicit parameters: take its point onto the practice's curve.
                var domain = privateKey.Parameters;
                var point = domain.Curve.DecodePoint(clientKey.Q.GetEncoded(false));
                var agreement = new ECDHBasicAgreement();
                agreement.Init(privateKey);
                var x = agreement.CalculateAgreement(new ECPublicKeyParameters(point, domain));
                int length = (domain.Curve.FieldSize + 7) / 8;
                return SHA256.HashData(BigIntegers.AsUnsignedByteArray(length, x));
            });
        }

        public static string Decrypt(byte[] sessionKey, string base64)
        {
            byte[] blob = Convert.FromBase64String(base64);
            if (blob.Length < 36)
                throw new CryptographicException("The encrypted data is too short.");
            using (var aes = Aes.Create())
            {
                aes.Key = sessionKey;
                byte[] iv = aes.DecryptEcb(new ReadOnlySpan<byte>(blob, 4, 16), PaddingMode.None);
                byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(blob, 20, blob.Length - 20), iv, PaddingMode.PKCS7);
                return Encoding.UTF8.GetString(plain);
            }
        }

        public static string Encrypt(byte[] sessionKey, string text)
        {
            byte[] iv = RandomNumberGenerator.GetBytes(16);
            using (var aes = Aes.Create())
            {
                aes.Key = sessionKey;
                byte[] secIv = aes.EncryptEcb(iv, PaddingMode.None);
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), iv, PaddingMode.PKCS7);
                byte[] blob = new byte[4 + secIv.Length + cipher.Length];
                blob[3] = 0x01;
                Buffer.BlockCopy(secIv, 0, blob, 4, secIv.Length);
                Buffer.BlockCopy(cipher, 0, blob, 4 + secIv.Length, cipher.Length);
                return Convert.ToBase64String(blob);
            }
        }
    }
}
