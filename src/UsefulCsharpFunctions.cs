// Ball.cs imports this namespace of the studio's helpers; it holds no type the game uses.
namespace UsefulCsharpFunctions
{
}
