// Preferences the player must not edit: each value is stored scrambled under its key with a keyed
// check; a value that was changed, copied from another key or never written this way reads as the default.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
	/// <summary>
	/// Every hash is keyed by the bundle id, so stored values read back only in a build with the
	/// same id.
	/// </summary>
	static readonly byte[] secret = Encoding.UTF8.GetBytes(GameConfig.bundleIdentifier + "/prefs");

	public static void SetInt(string key, int value)
	{
		// The type letter lets GetInt reject a string stored under the key, and it keeps the body
		// non-empty, which Load needs and GetInt's body[0] relies on.
		Store(key, "i" + value);
	}

	public static void SetString(string key, string value)
	{
		Store(key, "s" + value);
	}

	public static int GetInt(string key, int defaultValue = 0)
	{
		string body = Load(key);
		int value;
		if (body != null && body[0] == 'i' && int.TryParse(body.Substring(1), out value))
			return value;
		return defaultValue;
	}

	public static string GetString(string key, string defaultValue = "")
	{
		string body = Load(key);
		return body != null && body[0] == 's' ? body.Substring(1) : defaultValue;
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}

	static byte[] Mac(string text)
	{
		using (var h = new HMACSHA256(secret))
			return h.ComputeHash(Encoding.UTF8.GetBytes(text));
	}

	static byte[] Scramble(string key, byte[] data)
	{
		// Each 32-byte pad is an HMAC of the key, and every further 32 bytes take a fresh pad from
		// the key plus the offset; for example, bytes 32 to 63 use "pad:" + key + "32". Because of
		// the XOR, the same call also unscrambles.
		byte[] pad = Mac("pad:" + key);
		byte[] r = new byte[data.Length];
		for (int i = 0; i < data.Length; i++)
		{
			if (i > 0 && i % pad.Length == 0)
				pad = Mac("pad:" + key + i);
			r[i] = (byte)(data[i] ^ pad[i % pad.Length]);
		}
		return r;
	}

	static string Check(string key, string body)
	{
		// Keeps 12 hash bytes, which is 16 Base64 characters. The key is part of the hashed text,
		// so a value copied to another key fails.
		return Convert.ToBase64String(Mac(key + "\n" + body), 0, 12);
	}

	static void Store(string key, string body)
	{
		string data = Convert.ToBase64String(Scramble(key, Encoding.UTF8.GetBytes(body)));
		PlayerPrefs.SetString(key, data + ":" + Check(key, body));
	}

	static string Load(string key)
	{
		string raw = PlayerPrefs.GetString(key, string.Empty);
		// Base64 has no ':', so the first colon separates the scrambled data from the check.
		int split = raw.IndexOf(':');
		if (split < 0)
			return null;
		try
		{
			string body = Encoding.UTF8.GetString(Scramble(key, Convert.FromBase64String(raw.Substring(0, split))));
			return body.Length > 0 && Check(key, body) == raw.Substring(split + 1) ? body : null;
		}
		catch (FormatException)
		{
			// Malformed Base64 reads as a missing value.
			return null;
		}
	}
}
