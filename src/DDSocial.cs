/*
 * Reports whether the platform social API's local user is signed in.
 */
using UnityEngine;

public class DDSocial 
{
	public static bool authenticated{
		get
		{
			return Social.localUser.authenticated;
		}
	}
}
