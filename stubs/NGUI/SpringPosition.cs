// Stand-in for NGUI's SpringPosition: the component a grid adds to spring a child into its cell;
// the code only looks for it and destroys it.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
}
