// Stand-in for Prime31's P31RestKit namespace: the game names it in using directives but takes nothing from it.
namespace P31RestKit
{
	internal static class RestKit
	{
	}
}
