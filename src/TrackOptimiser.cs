/*
 * Caps how many track objects of each ITrackObjectData type may be enabled or disabled in one
 * frame. Limits are kept as Type-to-count dictionaries and stored as lists of type names, which
 * are matched back against the types found by reflection when deserialising. Callers ask
 * CanEnableThisFrame or CanDisableThisFrame, then report the change with OnTrackObjectEnabled or
 * OnTrackObjectDisabled so the current frame's counts grow. LateUpdate folds that frame into
 * frameHistoryMax and moves to the next, cleared slot of a ring of frameHistorySize entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using UnityEngine;

public class TrackOptimiser : SingletonMonoBehaviour<TrackOptimiser>, ISerializationCallbackReceiver
{
	/// <summary>
	/// Used to serialize the m_Type -> int dictionary
	/// </summary>
	[Serializable]
	private class TypeCount
	{
		public string TypeName;
		public int Count;
	}

	/// <summary>
	/// Serialised form of the limit dictionaries, written by OnBeforeSerialize and read by
	/// OnAfterDeserialize.
	/// </summary>
	[SerializeField, HideInInspector]
	private List<TypeCount> m_Serialized_EnableLimit = new List<TypeCount>(),
							m_Serialized_DisableLimit = new List<TypeCount>();
	
	/// <summary>
	/// Length of the frameHistory ring; read in Awake and Reset.
	/// </summary>
	[SerializeField, HideInInspector]
	private int frameHistorySize = 1;
	
	/// <summary>
	/// Highest count per type, and highest total, seen in any single frame; updated each LateUpdate
	/// and cleared by Reset.
	/// </summary>
	[SerializeField, HideInInspector]
	public FrameInfo frameHistoryMax;
	
	[SerializeField, HideInInspector]
	private FrameInfo[] frameHistory;

	[SerializeField, HideInInspector]
	public bool useLimits = true;

	#region Limit Settings
	/// <summary>
	/// Maximum number of each Type that can be enabled in one frame
	/// </summary>
	private Dictionary<System.Type, int> m_EnableLimit;
	/// <summary>
	/// Maximum number of each Type that can be disabled in one frame
	/// </summary>
	private Dictionary<System.Type, int> m_DisableLimit;
	#endregion
	
	private System.Type[] m_Types;
	/// <summary>
	/// Index of the current frame's slot in frameHistory.
	/// </summary>
	private int frameHistoryPos = 0;

	public Dictionary<System.Type, int> EnableLimit { get { return m_EnableLimit; } }
	public Dictionary<System.Type, int> DisableLimit { get { return m_DisableLimit; } }
	#region Serializing Fields in Inspector
	/// <summary>
	/// Builds the limit dictionaries from the serialised lists; an empty list gives no limits.
	/// </summary>
	public void OnAfterDeserialize()
	{
		if (m_Serialized_EnableLimit == null)
		{
			m_EnableLimit = null;
		}
		else
		{
			m_EnableLimit = DeserializeTypeCountDict(m_Serialized_EnableLimit);
		}

		if (m_Serialized_DisableLimit == null)
		{
			m_DisableLimit = null;
		}
		else
		{
			m_DisableLimit = DeserializeTypeCountDict(m_Serialized_DisableLimit);
		}
	}

	public void OnBeforeSerialize()
	{
		m_Serialized_EnableLimit = SerializeTypeCountDict(m_EnableLimit);
		m_Serialized_DisableLimit = SerializeTypeCountDict(m_DisableLimit);
	}

	private Dictionary<Type, int> DeserializeTypeCountDict(List<TypeCount> lList)
	{
		if (lList == null)
		{
			return null;
		}

		// Fills m_Types so names can be resolved and every known type gets an entry.
		UpdateTypes();

		Dictionary<Type, int> lDict = new Dictionary<Type, int>(lList.Count);

		for (int i = 0; i < lList.Count; ++i)
		{
			// Matched by short type name, as written by SerializeTypeCountDict; if two types share
			// a name, the first in m_Types wins.
			Type lType = FindTypeFromName(lList[i].TypeName);
			if (lType == null)
			{
				Debug.LogError(string.Format("[TrackOptimiser] Type {0} is not in assembly. It will be removed", lList[i].TypeName), gameObject);
			}
			else
			{
				lDict.Add(lType, lList[i].Count);
			}
		}

		// Types with no stored entry get 0, which CanEnableThisFrame and CanDisableThisFrame treat
		// as no limit, so every type in m_Types becomes a key in the result.
		for (int i = 0; i < m_Types.Length; ++i)
		{
			if (!lDict.ContainsKey(m_Types[i]))
			{
				lDict.Add(m_Types[i], 0);
			}
		}

		return lDict;
	}

	private List<TypeCount> SerializeTypeCountDict(Dictionary<Type, int> lDict)
	{
		if (lDict == null)
		{
			return null;
		}

		List<TypeCount> lList = new List<TypeCount>(lDict.Count);

		foreach (var kvp in lDict)
		{
			lList.Add(new TypeCount() { Count = kvp.Value, TypeName = kvp.Key.Name });
		}

		return lList;
	}
	#endregion
	/// <summary>
	/// Return all non-abstract ITrackObjectData types exported by the loaded assemblies
	/// </summary>
	public System.Type[] GetTypes()
	{
		List<System.Type> lTypes = new List<System.Type>();
		AppDomain.CurrentDomain.GetAssemblies().ToList().ForEach(delegate (Assembly lAssembly)
		{
			lTypes.AddRange(lAssembly.GetExportedTypes().Where(
				delegate (System.Type lType)
				{
					// Interfaces count as abstract here, so ITrackObjectData itself is left out;
					// GetExportedTypes yields only public types.
					return !lType.IsAbstract && typeof(ITrackObjectData).IsAssignableFrom(lType);
				})
			);
		});
		return lTypes.ToArray();
	}

	public void UpdateTypes(bool lForce = false)
	{
		// The scan is cached; pass lForce to rescan after new assemblies load.
		if (m_Types == null || lForce)
		{
			m_Types = this.GetTypes();
		}
	}

	System.Type FindTypeFromName(string lName)
	{
		UpdateTypes();
		for (int i = 0; i < m_Types.Length; ++i)
		{
			if (m_Types[i].Name == lName)
			{
				return m_Types[i];
			}
		}

		return null;
	}

    public override void Awake()
	{
		base.Awake();

		//Create the limits based on our current types
		UpdateTypes();
		// If deserialisation did not build the limit dictionaries, build them here from the
		// serialised lists.
		if (m_EnableLimit == null)
		{
			OnAfterDeserialize();
		}

		//Allocate our frame history ( per frame information for limiting the number)
		frameHistory = new FrameInfo[frameHistorySize];
		// Every slot is keyed by the same m_Types array, which FrameInfo.Max relies on since it
		// requires equal key counts.
		for (int i = 0; i < frameHistorySize; ++i)
		{
			frameHistory[i] = new FrameInfo(m_Types);
		}

		frameHistoryMax = new FrameInfo(m_Types);
	}

	public void OnTrackObjectEnabled(ITrackObjectData pData)
	{
		var lFrameInfo = PeekFrameInfo();
		lFrameInfo.OnEnabled(pData.GetType());
	}

	public bool CanEnableThisFrame(ITrackObjectData pData)
	{
		if (!useLimits)
		{
			return true;
		}

		var lType = pData.GetType();
		var lMax = m_EnableLimit[lType];
		// A limit of 0 or less means unlimited. For example, with a limit of 3, a request is
		// refused once three enables have been reported in the frame, until LateUpdate moves to a
		// fresh slot.
		return (lMax <= 0 || PeekFrameInfo().enabled[lType] < lMax);
	}

	public bool CanDisableThisFrame(ITrackObjectData pData)
	{
		if (!useLimits)
		{
			return true;
		}

		var lType = pData.GetType();
		var lMax = m_DisableLimit[lType];
		return (lMax <= 0 || PeekFrameInfo().disabled[lType] < lMax);
	}

	public void OnTrackObjectDisabled(ITrackObjectData pData)
	{
		var lType = pData.GetType();
		var lFrameInfo = PeekFrameInfo();
		lFrameInfo.OnDisable(pData.GetType());
	}

	public FrameInfo PeekFrameInfo()
	{
		return frameHistory[frameHistoryPos];
	}

	/// <summary>
	/// Ends the current frame: merges its counts into frameHistoryMax, advances frameHistoryPos
	/// with wrap-around, then clears the new slot and returns it. With a frameHistorySize of 1, the
	/// same slot is cleared every frame.
	/// </summary>
	private FrameInfo DequeueFrameInfo()
	{
		FrameInfo lInfo = PeekFrameInfo();

		//place our historical max into our max history
		frameHistoryMax.Max(lInfo);

		//forward the history position
		++frameHistoryPos;
		if (frameHistoryPos >= frameHistory.Length)
		{
			frameHistoryPos = 0;
		}

		//Reset the frame data and return the next one
		FrameInfo lInfo2 = PeekFrameInfo();
		lInfo2.Reset();
		return lInfo2;
	}

	private void LateUpdate()
	{
		var lPrevFrame = DequeueFrameInfo();
	}

	public void Reset()
	{
		frameHistoryMax.Reset();
		for (int i = 0; i < frameHistorySize; ++i)
		{
			frameHistory[i].Reset();
		}
	}

	[System.Serializable]
	public class FrameInfo
	{
		public int totalEnabled, totalDisabled;
		public Dictionary<System.Type, int> enabled, disabled;

		private System.Type[] m_Types;

		public FrameInfo(System.Type[] lTypes)
		{
			m_Types = lTypes;

			enabled = new Dictionary<Type, int>(lTypes.Length);
			disabled = new Dictionary<Type, int>(lTypes.Length);

			Initialise(enabled);
			Initialise(disabled);
		}

		public void Initialise(Dictionary<System.Type, int> lDict)
		{
			for (int i = 0; i < m_Types.Length; ++i)
			{
				if (lDict.ContainsKey(m_Types[i]))
				{
					lDict[m_Types[i]] = 0;
				}
				else
				{
					lDict.Add(m_Types[i], 0);
				}
			}
		}

		public void OnEnabled(System.Type lType)
		{
			++totalEnabled;
			++enabled[lType];
		}

		public void OnDisable(System.Type lType)
		{
			++totalDisabled;
			++disabled[lType];
		}

		private void Reset(Dictionary<System.Type, int> lDict)
		{
			for (int i = 0; i < m_Types.Length; ++i)
			{
				lDict[m_Types[i]] = 0;
			}
		}

		/// <summary>
		/// Raises each target value to the reference value for the same key. The two dictionaries
		/// must have the same key count, otherwise an exception is thrown.
		/// </summary>
		public void Max(Dictionary<System.Type, int> pTarget, Dictionary<System.Type, int> pReference)
		{
			if (pTarget.Count != pReference.Count)
			{
				throw new Exception("Expected same number of keys");
			}

			foreach (var kvp in pReference)
			{
				pTarget[kvp.Key] = Mathf.Max(kvp.Value, pTarget[kvp.Key]);
			}
		}

		public void Reset()
		{
			totalDisabled = 0;
			totalEnabled = 0;

			Reset(enabled);
			Reset(disabled);
		}

		public void Max(FrameInfo pOther)
		{
			// Totals are maxed on their own, so the stored total may come from a different frame
			// than a per-type peak.
			if (pOther.totalEnabled > totalEnabled)
			{
				totalEnabled = pOther.totalEnabled;
			}
			if (pOther.totalDisabled > totalDisabled)
			{
				totalDisabled = pOther.totalDisabled;
			}

			Max(enabled, pOther.enabled);
			Max(disabled, pOther.disabled);
		}
	}
}
