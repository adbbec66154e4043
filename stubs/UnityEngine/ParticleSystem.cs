// Stand-in for the engine's ParticleSystem: holds its settings and whether it plays.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
    }
}
