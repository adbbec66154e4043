// AttractComponent imports this namespace of the pickup framework; it holds no type of its own.
namespace BrivaRo.PickupManager.Utils
{
}
