/*
 * Holds one key and its string value taken from a configuration reply.
 */
using UnityEngine;

public class ConfigVariable {
	public string key;
	public string value;
}
