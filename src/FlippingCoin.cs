/*
 * Shows a coin flip with a chosen outcome. FlipCoin records the face, activates the object and
 * plays the clip, then calls the callback after the clip's length. Meanwhile LateUpdate turns the
 * inner coin to that face every frame.
 */
using UnityEngine;
using System;
using System.Collections;

public class FlippingCoin : MonoBehaviour 
{
	public enum CoinFace
	{
		Heads,
		Tails,
	}
	
	#region Preset functions
	void Awake()
	{
		m_InnerCoin.gameObject.SetActive(false);
	}
	#endregion
	
	#region public Functions
	public void	FlipCoin(CoinFace lResult, Action lOnComplete)
	{
		m_CurrentFace = lResult;
		
		gameObject.SetActive(true);
		
		StartCoroutine(_FlipCoin(lOnComplete));
	}
	
	IEnumerator _FlipCoin(Action lOnComplete)
	{
		m_Animation.Play();
		m_InnerCoin.gameObject.SetActive(true);
		
		yield return new WaitForSeconds(m_Animation.clip.length);
		
		if(lOnComplete != null)
		{
			lOnComplete();
		}
	}
	#endregion
	
	#region Update
	void LateUpdate()
	{
		// Heads is a 180 degree turn about Y and Tails is none; LateUpdate runs after animation,
		// so this rotation holds.
		m_InnerCoin.localEulerAngles = (Vector3.up * (m_CurrentFace == CoinFace.Heads ? 180f : 0f));
	}
	#endregion

	public void Hide()
	{
		gameObject.SetActive(false);
	}


	#region Private members
	[SerializeField]
	Transform	m_InnerCoin;
	[SerializeField]
	Animation	m_Animation;

	CoinFace m_CurrentFace;
	#endregion
}
