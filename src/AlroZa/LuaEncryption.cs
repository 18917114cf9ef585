using System.IO;
using System.Text;
using RenteNor.Encrypt;

namespace AlroZa
{
    /// <summary>
    /// Lua scripts are stored encrypted with Enc (Base64 text); Decrypt gives back the script's UTF-8 bytes.
    /// </summary>
    public class LuaEncryption
    {
        public const string Password = "LUA_PASSWORD_PLACEHOLDER";
        public const string Salt = "LUA_SALT_PLACEHOLDER";
        private Enc enc = new Enc(Password, Salt);

        public byte[] Decrypt(string path)
        {
            return Encoding.UTF8.GetBytes(enc.DecryptString(File.ReadAllText(path)));
        }
    }
}
