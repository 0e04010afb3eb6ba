/*
 * Encrypts and decrypts strings with DES using a key and IV fixed in the code, giving Base64 text;
 * no MD5 hash is involved, and Md5Decrypt reverses Md5Encrypt.
 */
namespace Com.Common
{
	using System;
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;

	public static class MD5Helper
	{
		public static string Md5Encrypt(string strSource)
		{
			// Both methods use Encoding.Default, so a round trip matches only when both sides run
			// with the same default encoding.
			byte[] parray = Encoding.Default.GetBytes(strSource);
			Byte[] KEY_64 = { 1, 2, 3, 4, 5, 6, 7, 8 };
			Byte[] IV_64 = { 8, 7, 6, 5, 4, 3, 2, 1 };
			DESCryptoServiceProvider _des = new DESCryptoServiceProvider();
			_des.Key = KEY_64;
			_des.IV = IV_64;
			ICryptoTransform ict = _des.CreateEncryptor();
			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, ict, CryptoStreamMode.Write);
			cs.Write(parray, 0, parray.Length);
			// Writes the final padded block; with the default PKCS7 padding, 5 input bytes become
			// 8 and 8 become 16, which is 24 Base64 characters.
			cs.FlushFinalBlock();
			return Convert.ToBase64String(ms.ToArray());
		}
               
		public static string Md5Decrypt(string Source)
		{
			byte[] inputByteArray = Convert.FromBase64String(Source);
			Byte[] KEY_64 = { 1, 2, 3, 4, 5, 6, 7, 8 };
			Byte[] IV_64 = { 8, 7, 6, 5, 4, 3, 2, 1 };
			DESCryptoServiceProvider _des = new DESCryptoServiceProvider();
			_des.Key = KEY_64;
			_des.IV = IV_64;
			MemoryStream ms = new MemoryStream(inputByteArray, 0, inputByteArray.Length);
			ICryptoTransform ict = _des.CreateDecryptor();
			CryptoStream cs = new CryptoStream(ms, ict, CryptoStreamMode.Read);
			StreamReader reader = new StreamReader(cs, Encoding.Default);
            return reader.ReadToEnd();
       }
		
	}
}
