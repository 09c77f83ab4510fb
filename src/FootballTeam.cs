// A soccer team; None is a player who has not picked one yet, Green the solo arena's player.
public enum FootballTeam
{
	None,
	Red,
	Blue,
	Green,
}
