/*
 * Lays out the output as a type byte (1 when a key is given), then a 4-byte little-endian header
 * of the seed masked by a constant and the key, then a body. The body is the original length, two
 * fixed bytes and the deflated data, XORed with a keystream that starts from the seed.
 */
using System;
using System.IO;
using Unity.IO.Compression;

/// <summary>
/// The inverse of ScwebDecrypter: deflates the data behind its length and a zlib header, then
/// XORs it with the keystream from a random seed (mixed with the key when one is given).
/// </summary>
public class ScwebEncrypter
{
	private const uint XorSeed = 1196594024u;

	private const uint XorStream = 1463060774u;

	private static Random random = new Random();

	private byte[] orgData;

	private string privateKey;

	public ScwebEncrypter(byte[] orgData, string privateKey = "")
	{
		this.orgData = orgData;
		this.privateKey = privateKey;
	}

	public byte[] Get()
	{
		byte[] deflated;
		using (MemoryStream memoryStream = new MemoryStream())
		{
			using (DeflateStream deflateStream = new DeflateStream(memoryStream, CompressionMode.Compress))
			{
				deflateStream.Write(orgData, 0, orgData.Length);
			}
			deflated = memoryStream.ToArray();
		}
		byte[] buffer = new byte[deflated.Length + 6];
		// The original length is stored little-endian, so 300 bytes gives 2C 01 00 00.
		buffer[0] = (byte)orgData.Length;
		buffer[1] = (byte)(orgData.Length >> 8);
		buffer[2] = (byte)(orgData.Length >> 16);
		buffer[3] = (byte)(orgData.Length >> 24);
		buffer[4] = 0x78;
		buffer[5] = 0x9C;
		Array.Copy(deflated, 0, buffer, 6, deflated.Length);

		uint seed;
		// The Random is static and shared by all instances, and System.Random is not thread-safe,
		// hence the lock.
		lock (random)
		{
			seed = (uint)random.Next() ^ ((uint)random.Next() << 1);
		}
		byte type = (byte)(string.IsNullOrEmpty(privateKey) ? 0 : 1);
		uint header = seed ^ XorSeed;
		if (type == 1)
		{
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(privateKey);
			// The key must give at least four UTF-8 bytes.
			header ^= ((uint)bytes[3] << 24) | ((uint)bytes[2] << 16) | ((uint)bytes[1] << 8) | bytes[0];
		}

		uint keystream = seed;
		uint mask = 8388607u;
		for (int i = 0; i < buffer.Length; i++)
		{
			keystream ^= XorStream;
			// Rotates the 32-bit value right by 9, so the low 9 bits move to the top.
			keystream = ((keystream & ~(mask << 9)) << 23) | ((keystream >> 9) & mask);
			buffer[i] ^= (byte)((keystream >> (i % 7)) & 0xFF);
		}

		byte[] result = new byte[buffer.Length + 5];
		result[0] = type;
		result[1] = (byte)header;
		result[2] = (byte)(header >> 8);
		result[3] = (byte)(header >> 16);
		result[4] = (byte)(header >> 24);
		Array.Copy(buffer, 0, result, 5, buffer.Length);
		return result;
	}
}
