// Stand-in for NGUI's UIAtlas: the sprite sheet sprites name (missing art, so it holds nothing).
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
