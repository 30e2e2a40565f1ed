// Stand-in for the back-end's model files. For each model of a design product (one with a ModelID) the
// server writes its model bundle ("Model", e.g. files/models/design/10301.u3d) and its top view as
// a texture bundle ("TopView", ..._top.unity3d): a small JSON {"name", "type", "size", "parts"} that the
// AssetBundle stand-in reads, AES-encrypted with config.json's ModelKey (AES-256-CBC, PKCS7
// padding; the key is the SHA-256 of the key string's UTF-8 bytes, the IV their MD5).
// The details give each file's size as written; a test may change or remove the files held.
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    public partial class BackEnd
    {
        /// <summary>The model files held, by path under /files/.</summary>
        public readonly Dictionary<string, byte[]> ModelFiles = new Dictionary<string, byte[]>();

        void WriteModelFiles()
        {
            foreach (var m in Table("products").SelectMany(Models))
            {
                ModelFiles[((string)m["Model"]).Substring("files/".Length)] = Bundle(m, "GameObject");
                ModelFiles[((string)m["TopView"]).Substring("files/".Length)] = Bundle(m, "Texture2D");
            }
        }

        /// <summary>A model or top-view bundle of a product's model, encrypted.</summary>
        byte[] Bundle(JToken p, string type)
        {
            var json = JsonConvert.SerializeObject(new { name = (string)p["Name"], type, size = (string)p["Size"], parts = p["Parts"] ?? new JArray() });
            var keyBytes = Encoding.UTF8.GetBytes((string)Data["config"]["ModelKey"]);
            using (var aes = Aes.Create())
            {
                aes.Key = SHA256.Create().ComputeHash(keyBytes);
                aes.IV = MD5.Create().ComputeHash(keyBytes);
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                var plain = Encoding.UTF8.GetBytes(json);
                using (var encryptor = aes.CreateEncryptor())
                    return encryptor.TransformFinalBlock(plain, 0, plain.Length);
            }
        }
    }
}
