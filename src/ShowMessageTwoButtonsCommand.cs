/*
 * Declares only an empty constructor, so everything it does comes from the Command base.
 */
using UnityEngine;

public class ShowMessageTwoButtonsCommand : Command
{
	public ShowMessageTwoButtonsCommand()
	{

	}
}
