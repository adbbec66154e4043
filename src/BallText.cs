/*
 * Base behaviour for floating ball text. On each enable it aims every movement tween at a randomly
 * chosen target position and z rotation, and fills the label with a randomly chosen localised
 * word. Subclasses override OnEnable and call the base to keep this.
 */
using UnityEngine;


using System;

using FuzzNet;



[Serializable]
public class BallText : UnityEngine.MonoBehaviour
{
	#region Unity Methods
	[Serializable]
	private struct MovementData
	{
		[SerializeField]
		public Vector2 m_Position;

		[SerializeField]
		public float m_EulerZ;
	}

	[SerializeField]
	private TweenPosition[]		m_MovementTweens	= null;

	[SerializeField]
	private MovementData[]		m_MovementDatas		= null;

	[SerializeField]
	private UILabel				m_RandomWordLabel	= null;

	[SerializeField]
	[UILocalisation]
	private string[]			m_WordList			= null;
	#endregion



	#region Unity Methods
	protected virtual void OnEnable()
	{
		SetMovementData();
		SetRandomWord();
	}
	#endregion



	#region Class Methods
	/// <summary>
	/// Each tween draws its own entry, so tweens may end up with different or identical data. Only
	/// the tween's end position and the transform's z angle change; the x and y angles are kept.
	/// </summary>
	private void SetMovementData()
	{
		if (m_MovementTweens != null && m_MovementDatas != null && m_MovementTweens.Length > 0 && m_MovementDatas.Length > 0)
		{
			MovementData md;
			TweenPosition tp = null;
			Vector3 euler = Vector3.zero;

			for (int i = 0; i < m_MovementTweens.Length; i++)
			{
				// Random.Range with int arguments excludes the upper bound, so the index runs from
				// 0 to Length - 1.
				md = m_MovementDatas[UnityEngine.Random.Range(0, m_MovementDatas.Length)];
				tp = m_MovementTweens[i];

				tp.to = md.m_Position;
				euler = tp.transform.eulerAngles;
				euler.z = md.m_EulerZ;
				tp.transform.eulerAngles = euler;
			}
		}
		else
		{
			Debug.LogError("[BallText] Not all elements exist");
		}
	}
	private void SetRandomWord()
	{
		// Without a LocalisationManager the label keeps its previous text and nothing is logged.
		if (LocalisationManager.Instance != null)
		{
			if (m_RandomWordLabel != null && m_WordList != null && m_WordList.Length > 0)
			{
				m_RandomWordLabel.text = LocalisationManager.Instance.GetLocalisation(m_WordList[UnityEngine.Random.Range(0, m_WordList.Length)]);
			}
			else
			{
				Debug.LogError("[BallKickText] Not all elements exist");
			}
		}
	}
	#endregion
}
