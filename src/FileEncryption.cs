/*
 * Encrypts and decrypts whole files with Rijndael using a 256-bit key and a 128-bit block, which
 * is AES-256, keyed from a SecureString password through PBKDF2 (Rfc2898DeriveBytes). Both methods
 * derive the key and IV from the same inputs in the same order, so decrypting needs exactly the
 * password used to encrypt. The password exists as a plain string only inside a SecureStringHelper
 * scope, which zeroes that copy on dispose. File data is streamed through a fixed 4096-byte buffer
 * rather than loaded whole.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace Telvozo.MyFamilyTree {
    public static class FileEncryption {
        /// <summary>
        /// Shared value taken from Encryption.Salt and appended after the password bytes to build
        /// the PBKDF2 salt in both methods.
        /// </summary>
        static byte[] salt;
        static Encoding encoding;
        static int bufferSize;

        static FileEncryption() {
            salt = Encryption.Salt;
            encoding = Encoding.UTF8;
            bufferSize = 4096;
        }

        internal static void EncryptFile(string inputFile, string outputFile, System.Security.SecureString password) {
            using (SecureStringHelper ssh = new SecureStringHelper(password)) {
                using (RijndaelManaged RMCrypto = new RijndaelManaged()) {
                    RMCrypto.KeySize = 256;
                    RMCrypto.BlockSize = 128;
                    // The PBKDF2 salt is the UTF-8 password bytes followed by the shared salt. For
                    // example, password "ab" with a 16-byte salt gives an 18-byte salt. The 1125
                    // iterations must match DecryptFile or the derived key differs.
                    using (Rfc2898DeriveBytes rfc2898 = new Rfc2898DeriveBytes((byte[]) encoding.GetBytes(ssh.UnsecureString), FileEncryption.Combine((byte[]) encoding.GetBytes(ssh.UnsecureString), salt), 1125)) {

                        // The key takes the first 32 bytes of the PBKDF2 output and the IV the
                        // next 16, so these two calls must stay in this order in both methods.
                        RMCrypto.Key = rfc2898.GetBytes(RMCrypto.KeySize / 8);
                        RMCrypto.IV = rfc2898.GetBytes(RMCrypto.BlockSize / 8);
                        // FileMode.Create truncates an existing output file before any data is
                        // written.
                        using (FileStream target = new FileStream(outputFile, System.IO.FileMode.Create)) {
                            using (FileStream source = new FileStream(inputFile, System.IO.FileMode.Open)) {
                                CryptoStream cs = new CryptoStream((Stream) target, (ICryptoTransform) RMCrypto.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write);

                                int bytesRead;
                                byte[] data;
                                data = new byte[bufferSize];
                                while ((bytesRead = source.Read(data, 0, data.Length)) > 0) {
                                    cs.Write(data, 0, bytesRead);
                                }
                                // Writes the final padded block, without which the ciphertext
                                // would end short and could not be decrypted.
                                cs.FlushFinalBlock();
                            }
                        }
                    }
                }
            }
        }

        internal static bool DecryptFile(string inputFile, string outputFile, System.Security.SecureString password) {
            bool success;
            using (SecureStringHelper ssh = new SecureStringHelper(password)) {
                using (RijndaelManaged RMCrypto = new RijndaelManaged()) {
                    RMCrypto.KeySize = 256;
                    RMCrypto.BlockSize = 128;
                    using (Rfc2898DeriveBytes rfc2898 = new Rfc2898DeriveBytes((byte[]) encoding.GetBytes(ssh.UnsecureString), FileEncryption.Combine((byte[]) encoding.GetBytes(ssh.UnsecureString), salt), 1125)) {
                        RMCrypto.Key = rfc2898.GetBytes(RMCrypto.KeySize / 8);
                        RMCrypto.IV = rfc2898.GetBytes(RMCrypto.BlockSize / 8);
                        // Here target is the encrypted input, read through a decrypting
                        // CryptoStream, and source is the plaintext output.
                        using (FileStream target = new FileStream(inputFile, System.IO.FileMode.Open)) {
                            using (FileStream source = new FileStream(outputFile, System.IO.FileMode.Create)) {
                                CryptoStream cs = new CryptoStream((Stream) target, (ICryptoTransform) RMCrypto.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Read);

                                int bytesRead;
                                byte[] data;
                                data = new byte[bufferSize];
                                // The padding is checked when the final block is read, so a wrong
                                // password can throw here. The method either returns true or
                                // throws.
                                while ((bytesRead = cs.Read(data, 0, data.Length)) > 0) {
                                    source.Write(data, 0, bytesRead);
                                }
                                success = true;
                            }
                        }
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Empty passwords and passwords of different lengths return false before any plaintext
        /// copy is made. Otherwise both plain copies are compared ordinally inside helper scopes
        /// that zero them afterward.
        /// </summary>
        internal static bool ArePasswordsEqual(SecureString secureString1, SecureString secureString2) {
            bool boolEqual;
            if (secureString1.Length == 0) {
                return false;
            }
            if (secureString2.Length == 0) {
                return false;
            }
            if (secureString1.Length != secureString2.Length) {
                return false;
            }
            using (SecureStringHelper ssh1 = new SecureStringHelper(secureString1)) {
                using (SecureStringHelper ssh2 = new SecureStringHelper(secureString2)) {
                    if (string.Equals(ssh1.UnsecureString, ssh2.UnsecureString)) {
                        boolEqual = true;
                    }
                    else {
                        return false;
                    }
                }
            }
            return boolEqual;
        }

        /// <summary>
        /// Returns a new array holding a then b, e.g. lengths 3 and 16 give 19 bytes.
        /// </summary>
        static byte[] Combine(byte[] a, byte[] b) {
            byte[] c = new byte[a.Length + b.Length];
            Buffer.BlockCopy(a, 0, c, 0, a.Length);
            Buffer.BlockCopy(b, 0, c, a.Length, b.Length);
            return c;
        }
    }
}
