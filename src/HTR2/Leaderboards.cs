// EndScreenLeaderboardController.cs imports this namespace; it holds no type the game uses.
namespace HTR2.Leaderboards
{
}
