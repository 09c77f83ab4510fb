// get_player_info.jsp's reply: a player's name, avatar address and country.
public class PlayerInfoReply
{
	public string name;
	public string avatar_url;
	public string country_code;
	public string error;
}
