/*
 * Animates a train carriage's dragon. Each view update rocks the dragon root with sine waves and,
 * if a mouth transform is set, opens and closes the mouth along a curve. OnPlacedInTrack resets
 * the clock and picks a random mouth speed, so the animation restarts each time a carriage is
 * placed.
 */
using UnityEngine;


public class ChinaTrainCarriageModel : TrainCarriageModel
{
	[SerializeField] Transform dragonRoot;
	[SerializeField] Vector3 rotation;

	[Header("Dragon Movement")]
	[SerializeField] float frequency = 1f;

	[Header("Dragon Mouth (Optional)")]
	[SerializeField] Transform dragonMouthRoot;
	[SerializeField] AnimationCurve mouthAnim;
	[SerializeField] float minMouthRot = -50f;
	[SerializeField] float maxMouthRot = 35f;

	private float randMouthFrequency;


	#region track

	private float		time;

	[Header("~ Debug ~")]
	[SerializeField]
	private int carriageIndex;

	[System.NonSerialized]
	public static bool testMode = false;
	#endregion

	#region TrackTrainCarriageModel

	public override void OnPlacedInTrack(int pCarriageIndex)
	{
		base.OnPlacedInTrack(pCarriageIndex);
		carriageIndex = pCarriageIndex;

		time = 0;
		// The mouth speed lands between half and one and a half times frequency; with frequency 1
		// it is 0.5 to 1.5.
		randMouthFrequency = (frequency * 0.5f) + Random.Range(0f, frequency);
		
	}
	
	
	public override void OnViewUpdate()
	{
		base.OnViewUpdate();
		RockTheDragon();
	}

	#endregion


	private void RockTheDragon()
	{
		float timeOffset = 0f;
		// Odd carriage indices start half a cycle out of phase, so neighbouring dragons sway
		// opposite ways.
		if((carriageIndex & 1) == 1)
		{
			timeOffset = Mathf.PI;
		}
		
		time += Time.deltaTime;
		// X and Z sway at twice the Y rate; at frequency 1, X makes two full cycles a second and Y
		// makes one.
		float shakeXMultipler = Mathf.Sin(frequency * time * 4f * Mathf.PI + timeOffset);
		float shakeYMultipler = Mathf.Sin(frequency * time * 2f * Mathf.PI + timeOffset);

		var rot = Quaternion.Euler(rotation.x * shakeXMultipler,
				rotation.y * shakeYMultipler,
				rotation.z * shakeXMultipler);
		dragonRoot.localRotation = rot;

		// mouth
		if (dragonMouthRoot)
		{
			float t = Mathf.Lerp(minMouthRot, maxMouthRot, mouthAnim.Evaluate(time * randMouthFrequency));
			dragonMouthRoot.localRotation = Quaternion.Euler(t, 0f, 0f);
		}
	}

}
