// check_tester.jsp's reply: whether the signed-in player may play this beta build.
public class TesterReply
{
	public string error;
	public bool is_tester;
}
