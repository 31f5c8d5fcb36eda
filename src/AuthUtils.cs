using System;
using System.Security.Cryptography;
using System.Text;

namespace GRemote
{
	/// <summary>
	/// Answer to the server's AuthReq frame: SHA-256 over its 32-byte challenge and the password.
	/// </summary>
	public class AuthUtils
	{
		public byte[] GenerateHashedPass(byte[] frame, string password)
		{
			byte[] pass = Encoding.UTF8.GetBytes(password);
			byte[] data = new byte[32 + pass.Length];

			// The challenge follows the frame type byte.
			Array.Copy(frame, 1, data, 0, 32);
			Array.Copy(pass, 0, data, 32, pass.Length);

			using (SHA256 sha = SHA256.Create())
				return sha.ComputeHash(data);
		}
	}
}
