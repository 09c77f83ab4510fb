/*
 * Returns the value of the first variable whose key matches in the shared static reply, or null
 * when none matches.
 */
using UnityEngine;

public static class GVariable {

	public static ConfigVariableReply reply;

	public static string Get (string key) {
		foreach (ConfigVariable v in reply.Variables) {
			if( v.key == key ) return v.value;
		}
		return null;
	}

}
