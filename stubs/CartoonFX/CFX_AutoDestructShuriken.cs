// Stand-in for Cartoon FX's CFX_AutoDestructShuriken, a component marking a particle effect that
// removes itself when done; src only looks for it (TrackParticleMgr), and no particle plays here.
using UnityEngine;

public class CFX_AutoDestructShuriken : MonoBehaviour
{
}
