using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The drift club the player belongs to: its info and members, shared with matchmaking (club rooms) and the club chat.
public class DriftClubManager : MonoBehaviour
{
	public class ClubInfo
	{
		public string name;
		public bool active;
	}

	public class ClubMember
	{
		public string id;
	}

	public class Club
	{
		public ClubInfo club_info = new ClubInfo();
		public List<ClubMember> members = new List<ClubMember>();

		// The members' ids, as the chat knows them.
		public string[] GetMemberInfo()
		{
			return members.Select(m => m.id).ToArray();
		}
	}

	public static DriftClubManager instance;
	public Club joinedClub;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this) instance = null;
	}
}
