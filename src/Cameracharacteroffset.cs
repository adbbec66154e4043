/*
 * Looks up a camera offset by character name in a list set in the inspector.
 */
using UnityEngine;
using System;

public class CameraCharacterOffset : MonoBehaviour 
{
	[Serializable]
	public class OffsetData
	{
		public string m_CharacterName;
		public Vector3 m_CharacterOffset = Vector3.zero;
	}

	[SerializeField]
	private OffsetData[] m_Offsets;

	public Vector3 GetOffset(string lChracterName)
	{
		if (!String.IsNullOrEmpty(lChracterName) && m_Offsets != null)
		{
			for (int i = 0; i < m_Offsets.Length; ++i)
			{
				// Names must match exactly, case included, and the first matching entry wins; a
				// null or empty name, or no match, logs an error and returns zero.
				if (m_Offsets[i] != null && String.Equals(m_Offsets[i].m_CharacterName, lChracterName))
					return m_Offsets[i].m_CharacterOffset;
			}
		}
		Debug.LogError("No camera offset defined for character " + (lChracterName ?? "null"));
		return Vector3.zero;
	}
}
