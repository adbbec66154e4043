// Stand-in for NGUI's UIPlaySound: holds the clip a button plays (audio is not played).
using UnityEngine;

public class UIPlaySound : MonoBehaviour
{
	public AudioClip audioClip;

	public void Play()
	{
	}
}
