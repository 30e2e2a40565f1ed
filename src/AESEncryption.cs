/*
 * Derives both the key and the IV from the one passphrase and decrypts the whole buffer in a
 * single TransformFinalBlock call. The caller gets either the plaintext or null.
 */
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// 模型与贴图 AB 包文件的 AES 解密：AES-256-CBC，PKCS7 填充；密钥为密钥串 UTF-8 的 SHA-256，IV 为其 MD5
/// </summary>
public static class AESEncryption
{
    /// <summary>
    /// 解密；密钥不对（填充不符）时返回 null
    /// </summary>
    public static byte[] AESDecrypt(byte[] data, string key)
    {
        using (Aes aes = Aes.Create())
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key ?? "");
            aes.Key = SHA256.Create().ComputeHash(keyBytes);
            // MD5 gives 16 bytes, the block size an AES IV must have. SHA-256 gives 32 bytes,
            // which selects AES-256.
            aes.IV = MD5.Create().ComputeHash(keyBytes);
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            try
            {
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    return decryptor.TransformFinalBlock(data, 0, data.Length);
            }
            catch (CryptographicException)
            {
                // Input whose length is not a multiple of 16 bytes also throws
                // CryptographicException, so it returns null as well.
                return null;
            }
        }
    }
}
