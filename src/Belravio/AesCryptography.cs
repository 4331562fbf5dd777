using System.Security.Cryptography;
using System.Text;

namespace Belravio
{
  /// <summary>
  /// AES-CBC with zero padding, key and IV the UTF-8 bytes of the strings: the saved data's format.
  /// </summary>
  public static class AesCryptography
  {
    public static byte[] Encrypt(byte[] data, string key, string iv)
    {
      using (var aes = Create(key))
      {
        return aes.EncryptCbc(data, Encoding.UTF8.GetBytes(iv), PaddingMode.Zeros);
      }
    }

    public static byte[] Decrypt(byte[] data, string key, string iv)
    {
      using (var aes = Create(key))
      {
        return aes.DecryptCbc(data, Encoding.UTF8.GetBytes(iv), PaddingMode.Zeros);
      }
    }

    static Aes Create(string key)
    {
      var aes = Aes.Create();
      aes.Key = Encoding.UTF8.GetBytes(key);
      return aes;
    }
  }
}
