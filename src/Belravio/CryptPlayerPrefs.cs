/*
 * Stores values in Unity PlayerPrefs as AES-encrypted, Base64-encoded strings, under a key name
 * that is itself encrypted and Base64-encoded, with one fixed key and IV for everything. Each
 * setter turns its value into bytes (UTF-8 for strings, BitConverter for numbers, a
 * length-prefixed block of four-byte items for arrays), encrypts them and stores the result. Each
 * getter reverses those steps and returns a default when nothing is stored. Bools reuse the int
 * format as 1 and 0, and bool arrays reuse the int array format.
 */
using System;
using System.Text;
using UnityEngine;

namespace Belravio
{
  /// <summary>
  /// PlayerPrefsをAES暗号化して読み書き行うユーティリティクラスです。
  /// </summary>
  public static class CryptPlayerPrefs
  {
    // 暗号化時に必要なキー。デバイス上で暗号化して保存することで逆コンパイルから強度を増すが、絶対ではない
    private const string CryptKey = "CRYPT_KEY_PLACEHOLDER_0000000000";

    // 暗号化時に必要な初期ベクトル
    private const string CryptIV = "CRYPT_IV_0000000";

    /// <summary>
    /// 指定したキーにstring型の値を保存します。
    /// </summary>
    public static void SetString(string key, string value)
    {
      var byteValue = AesCryptography.Encrypt(Encoding.UTF8.GetBytes(value), CryptKey, CryptIV);
      var encryptValue = Convert.ToBase64String(byteValue);
      PlayerPrefs.SetString(GetEncryptBase64Key(key), encryptValue);
    }

    /// <summary>
    /// Keyに対するValueを暗号化して取得する。
    /// </summary>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    /// <returns></returns>
    public static string GetString(string key, string defaultValue = "")
    {
      // The default is passed as the fallback and compared afterwards, so a missing key returns it
      // at once. A stored value whose encrypted text equals the default would also be returned
      // undecrypted.
      var encryptBase64String = PlayerPrefs.GetString(GetEncryptBase64Key(key), defaultValue);
      if (encryptBase64String == defaultValue)
      {
        return defaultValue;
      }
      var encryptByteValue = Convert.FromBase64String(encryptBase64String);
      var decryptedValue = AesCryptography.Decrypt(encryptByteValue, CryptKey, CryptIV);
      // Trailing NUL characters are trimmed from the decoded text, so a string that really ended
      // in NUL characters comes back without them.
      return Encoding.UTF8.GetString(decryptedValue).TrimEnd('\0');
    }

    /// <summary>
    /// 指定したキーにint型の値を保存します。
    /// </summary>
    public static void SetInt(string key, int value)
    {
      var byteValue = AesCryptography.Encrypt(BitConverter.GetBytes(value), CryptKey, CryptIV);
      var encryptValue = Convert.ToBase64String(byteValue);
      PlayerPrefs.SetString(GetEncryptBase64Key(key), encryptValue);
    }

    /// <summary>
    /// キーに対する値を取得します。値がない場合はデフォルト値が返ります。
    /// </summary>
    public static int GetInt(string key, int defaultValue = 0)
    {
      var encryptValue = PlayerPrefs.GetString(GetEncryptBase64Key(key));
      // PlayerPrefs returns an empty string for a missing key here, which selects the default.
      if (encryptValue == string.Empty)
      {
        return defaultValue;
      }
      var encryptByteValue = Convert.FromBase64String(encryptValue);
      var decryptValue = AesCryptography.Decrypt(encryptByteValue, CryptKey, CryptIV);
      // Only the first four decrypted bytes are read, in the platform's byte order, matching
      // BitConverter.GetBytes in SetInt.
      return BitConverter.ToInt32(decryptValue, 0);
    }

    /// <summary>
    /// 指定したキーにfloat型の値を保存します。
    /// </summary>
    public static void SetFloat(string key, float value)
    {
      var byteValue = AesCryptography.Encrypt(BitConverter.GetBytes(value), CryptKey, CryptIV);
      var encryptValue = Convert.ToBase64String(byteValue);
      PlayerPrefs.SetString(GetEncryptBase64Key(key), encryptValue);
    }

    /// <summary>
    /// キーに対する値を取得します。値がない場合はデフォルト値が返ります。
    /// </summary>
    public static float GetFloat(string key, float defaultValue = 0f)
    {
      var encryptValue = PlayerPrefs.GetString(GetEncryptBase64Key(key));
      if (encryptValue == string.Empty)
      {
        return defaultValue;
      }
      var encryptByteValue = Convert.FromBase64String(encryptValue);
      var decryptValue = AesCryptography.Decrypt(encryptByteValue, CryptKey, CryptIV);
      return BitConverter.ToSingle(decryptValue, 0);
    }

    /// <summary>
    /// 指定したキーにboolを保存します。
    /// </summary>
    public static void SetBool(string key, bool value)
    {
      SetInt(key, value ? 1 : 0);
    }

    /// <summary>
    /// キーに対する値を取得します。値がない場合はデフォルト値が返ります。
    /// </summary>
    public static bool GetBool(string key, bool defaultValue = false)
    {
      // The default is mapped to 1 or 0 before reading, so a missing key gives defaultValue back.
      return GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    /// <summary>
    /// 指定したキーにint配列型の値を保存します。
    /// </summary>
    public static void SetIntArray(string key, int[] value)
    {
      // The layout is a count followed by the values, four bytes each. For example, [7, 9] becomes
      // the ints [2, 7, 9], which is 12 bytes before encryption.
      var tmpValue = new int[value.Length + 1];
      Array.Copy(value, 0, tmpValue, 1, value.Length);
      tmpValue[0] = value.Length;
      var byteValue = new byte[tmpValue.Length * 4];
      Buffer.BlockCopy(tmpValue, 0, byteValue, 0, byteValue.Length);
      byteValue = AesCryptography.Encrypt(byteValue, CryptKey, CryptIV);
      var encryptValue = Convert.ToBase64String(byteValue);
      PlayerPrefs.SetString(GetEncryptBase64Key(key), encryptValue);
    }

    /// <summary>
    /// int配列型のキーの値を取得します。値がない場合はデフォルト値で指定した配列が返ります。
    /// </summary>
    public static int[] GetIntArray(string key, int defaultSize = 0, int defaultValue = 0)
    {
      var encryptValue = PlayerPrefs.GetString(GetEncryptBase64Key(key));
      if (encryptValue == string.Empty)
      {
        // With nothing stored, this returns a new array of defaultSize elements, all set to
        // defaultValue; the default arguments give an empty array.
        var tmpArray = new int[defaultSize];
        for (var i = 0; i < tmpArray.Length; i++)
        {
          tmpArray[i] = defaultValue;
        }
        return tmpArray;
      }
      var encryptByteValue = Convert.FromBase64String(encryptValue);
      var tmpValue = AesCryptography.Decrypt(encryptByteValue, CryptKey, CryptIV);
      // Decrypted bytes are read back four at a time, and any bytes past the last full group of
      // four are dropped.
      var decryptValue = new int[tmpValue.Length / 4];

      var n = 0;
      for (var i = 0; i < decryptValue.Length; i++)
      {
        var buffer = new byte[4];
        for (var j = 0; j < 4; j++)
        {
          buffer[j] = tmpValue[n + j];
        }
        n += 4;
        decryptValue[i] = BitConverter.ToInt32(buffer, 0);
      }

      // The leading count decides the result length, so extra ints after the stored values are
      // ignored: decrypted ints [2, 7, 9, 0] still give [7, 9].
      var count = decryptValue[0];
      var value = new int[count];
      Array.Copy(decryptValue, 1, value, 0, value.Length);
      return value;
    }

    /// <summary>
    /// 指定したキーにfloat配列型の値を保存します。
    /// </summary>
    public static void SetFloatArray(string key, float[] value)
    {
      var tmpValue = new float[value.Length + 1];
      Array.Copy(value, 0, tmpValue, 1, value.Length);
      // The count is stored as a float. The cast in GetFloatArray turns it back into an int, which
      // is exact for any count up to 16,777,216.
      tmpValue[0] = value.Length;
      var byteValue = new byte[tmpValue.Length * 4];

      Buffer.BlockCopy(tmpValue, 0, byteValue, 0, byteValue.Length);
      byteValue = AesCryptography.Encrypt(byteValue, CryptKey, CryptIV);
      string encryptValue = Convert.ToBase64String(byteValue);
      PlayerPrefs.SetString(GetEncryptBase64Key(key), encryptValue);
    }

    /// <summary>
    /// float配列型のキーの値を取得します。値がない場合はデフォルト値で指定した配列が返ります。
    /// </summary>
    public static float[] GetFloatArray(string key, int defaultSize = 0, float defaultValue = 0f)
    {
      var encryptValue = PlayerPrefs.GetString(GetEncryptBase64Key(key));

      if (encryptValue == string.Empty)
      {
        var tmpArray = new float[defaultSize];
        for (var i = 0; i < tmpArray.Length; i++)
        {
          tmpArray[i] = defaultValue;
        }
        return tmpArray;
      }
      var encryptByteValue = Convert.FromBase64String(encryptValue);
      var tmpValue = AesCryptography.Decrypt(encryptByteValue, CryptKey, CryptIV);
      var decryptValue = new float[tmpValue.Length / 4];

      var n = 0;
      for (var i = 0; i < decryptValue.Length; i++)
      {
        var buffer = new byte[4];
        for (var j = 0; j < 4; j++)
        {
          buffer[j] = tmpValue[n + j];
        }
        n += 4;
        decryptValue[i] = BitConverter.ToSingle(buffer, 0);
      }

      var count = (int)decryptValue[0];
      var value = new float[count];
      Array.Copy(decryptValue, 1, value, 0, value.Length);
      return value;
    }

    /// <summary>
    /// 指定したキーにbool配列型の値を保存します。
    /// </summary>
    public static void SetBoolArray(string key, bool[] value)
    {
      var intArray = new int[value.Length];
      for (var i = 0; i < intArray.Length; i++)
      {
        intArray[i] = value[i] ? 1 : 0;
      }
      SetIntArray(key, intArray);
    }

    /// <summary>
    /// bool配列型のキーの値を取得します。値がない場合はデフォルト値で指定した配列が返ります。
    /// </summary>
    public static bool[] GetBoolArray(string key, int defaultSize = 0, bool defaultValue = false)
    {
      var intArray = GetIntArray(key, defaultSize, defaultValue ? 1 : 0);
      var value = new bool[intArray.Length];
      for (var i = 0; i < intArray.Length; i++)
      {
        // Only a stored 1 reads back as true; any other int is false.
        value[i] = intArray[i] == 1;
      }
      return value;
    }

    /// <summary>
    /// あらかじめ暗号化したBase64のキー文字列を返します。
    /// </summary>
    private static string GetEncryptBase64Key(string key)
    {
      // Set, Get and DeleteKey rely on encryption of the same name with the fixed key and IV
      // yielding the same Base64 text every time, so that they all reach one PlayerPrefs entry.
      var byteValue = AesCryptography.Encrypt(Encoding.UTF8.GetBytes(key), CryptKey, CryptIV);
      return Convert.ToBase64String(byteValue);
    }

    /// <summary>
    /// 指定したキーのデータを削除する
    /// </summary>
    /// <param name="key">キー文字列</param>
    public static void DeleteKey(string key)
    {
      // Deletes the entry under the encrypted key name, the same name the setters write.
      PlayerPrefs.DeleteKey(GetEncryptBase64Key(key));
    }
  }
}
