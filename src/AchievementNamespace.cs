// MultiplayerLeaderboard2 says `using Assets.Scripts.Achievement;` (the game's folder of that name) and uses nothing
// from it; a namespace exists only with a type in it, so it holds this marker.
namespace Assets.Scripts.Achievement
{
    static class AchievementNamespace
    {
    }
}
