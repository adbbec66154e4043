// Stand-in for NGUI's UITexture (the NGUI stand-in's UITexture, written early for the landing scene;
// the ngui helper owns and extends it): holds the texture the game shows.
using UnityEngine;

public class UITexture : MonoBehaviour
{
	public Texture mainTexture { get; set; }
}
