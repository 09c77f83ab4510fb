/*
 * Declares only an empty constructor, so everything it does comes from the Command base.
 */
using UnityEngine;

public class ShowOk_Cancel_MessageCommand : Command
{
	public ShowOk_Cancel_MessageCommand()
	{

	}
}
