/*
 * Decrypts and inflates a response payload. The constructor derives a 32-bit seed from bytes 1 to
 * 4 and the low bit of byte 0, and keeps the bytes from offset 5 onward. Get XORs that buffer in
 * place with a rotating keystream, reads a little-endian length from its first four bytes, and
 * DEFLATE-decompresses from offset 6. A successful result is cached and returned on later calls.
 */
using System;
using System.IO;
using Unity.IO.Compression;
using UnityEngine;

public class ScwebDecrypter
{
	private const uint XorSeed = 1196594024u;

	private const uint XorStream = 1463060774u;

	private int index;

	private byte[] buffer;

	private byte[] result;

	private uint seed;

	private uint seedOriginal;

	private bool isDecrypted;

	private byte type;

	private string privateKey;

	public ScwebDecrypter(byte[] orgData, string privateKey = "")
	{
		// Shorter input leaves buffer null, so Get returns null.
		if (orgData.Length < 11)
		{
			return;
		}
		index = 0;
		type = (byte)(orgData[0] & 1);
		uint header = ((uint)(orgData[4] & 0xFF) << 24) | ((uint)(orgData[3] & 0xFF) << 16) | ((uint)(orgData[2] & 0xFF) << 8) | (uint)(orgData[1] & 0xFF);
		if (type == 0)
		{
			seed = header ^ XorSeed;
			seedOriginal = seed;
		}
		else
		{
			if (type != 1)
			{
				return;
			}
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(privateKey);
			// For type 1, the first four UTF-8 bytes of the key, read little-endian, are also
			// mixed into the seed.
			uint keyWord = ((uint)(bytes[3] & 0xFF) << 24) | ((uint)(bytes[2] & 0xFF) << 16) | ((uint)(bytes[1] & 0xFF) << 8) | (uint)(bytes[0] & 0xFF);
			seed = header ^ XorSeed ^ keyWord;
			seedOriginal = seed;
		}
		buffer = new byte[orgData.Length - 5];
		Array.Copy(orgData, 5, buffer, 0, orgData.Length - 5);
	}

	public byte[] Get()
	{
		if (buffer == null)
		{
			return null;
		}
		index = 0;
		seed = seedOriginal;
		if (!isDecrypted)
		{
			try
			{
				uint keystream = seed;
				int position = index;
				uint mask = 8388607u;
				for (int i = 0; i < buffer.Length; i++)
				{
					keystream ^= XorStream;
					// Rotates the 32-bit word right by 9 bits: the low 9 bits move to the top and
					// the rest shift down.
					keystream = ((keystream & ~(mask << 9)) << 23) | ((keystream >> 9) & mask);
					// Each byte takes a window of the keystream shifted by 0 to 6 bits, cycling
					// with the byte position.
					int shift = position % 7;
					position++;
					buffer[i] ^= (byte)((keystream >> shift) & 0xFF);
				}
				seed = keystream;
				index = position;
				int length = ((buffer[3] & 0xFF) << 24) | ((buffer[2] & 0xFF) << 16) | ((buffer[1] & 0xFF) << 8) | (buffer[0] & 0xFF);
				// DEFLATE expands data by at most 1032 to 1.
				if (length < 0 || length > (long)(buffer.Length - 6) * 1032L)
				{
					Debug.LogError("ERROR: Decode Error");
					return null;
				}
				result = new byte[length];
				byte[] deflated = new byte[buffer.Length - 6];
				Array.Copy(buffer, 6, deflated, 0, buffer.Length - 6);
				using (MemoryStream memoryStream = new MemoryStream(deflated, false))
				{
					using (DeflateStream deflateStream = new DeflateStream(memoryStream, CompressionMode.Decompress))
					{
						deflateStream.Read(result, 0, length);
						deflateStream.Close();
						memoryStream.Close();
					}
				}
				isDecrypted = true;
			}
			catch
			{
				Debug.LogError("ERROR: Decode Error");
				return null;
			}
		}
		return result;
	}
}
