// End1v1Result.cs imports this namespace; it holds no type the game uses.
namespace Powerup
{
}
