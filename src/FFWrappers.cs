// FriendChaserController.cs imports this namespace; it holds no type the game uses.
namespace FFWrappers
{
}
