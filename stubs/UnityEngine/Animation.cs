// Stand-in for the engine's animation types: an Animation knows its clips and which one plays (by
// game time); AnimationCurve and Gradient evaluate for real.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float pTime, float pValue)
		{
			time = pTime;
			value = pValue;
			inTangent = 0f;
			outTangent = 0f;
		}

		public Keyframe(float pTime, float pValue, float pInTangent, float pOutTangent)
		{
			time = pTime;
			value = pValue;
			inTangent = pInTangent;
			outTangent = pOutTangent;
		}
	}

	/// <summary>A curve through keys joined by cubic Hermite pieces built from the keys' tangents; an infinite tangent makes a step.</summary>
	[Serializable]
	public class AnimationCurve
	{
		Keyframe[] m_Keys;

		public AnimationCurve() : this(new Keyframe[0])
		{
		}

		public AnimationCurve(params Keyframe[] pKeys)
		{
			keys = pKeys;
		}

		public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;

		public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Keys.Clone(); }
			set
			{
				m_Keys = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				Array.Sort(m_Keys, (a, b) => a.time.CompareTo(b.time));
			}
		}

		public int length
		{
			get { return m_Keys.Length; }
		}

		public Keyframe this[int pIndex]
		{
			get { return m_Keys[pIndex]; }
		}

		/// <summary>Adds a key with flat tangents and gives its index; -1 when a key already sits at that time.</summary>
		public int AddKey(float pTime, float pValue)
		{
			foreach (Keyframe lKey in m_Keys)
			{
				if (lKey.time == pTime)
				{
					return -1;
				}
			}
			Keyframe[] lKeys = new Keyframe[m_Keys.Length + 1];
			m_Keys.CopyTo(lKeys, 0);
			// The new key gets flat tangents here; Unity's AddKey computes smooth tangents for a
			// key added this way.
			lKeys[m_Keys.Length] = new Keyframe(pTime, pValue);
			keys = lKeys;
			return Array.FindIndex(m_Keys, k => k.time == pTime);
		}

		public static AnimationCurve Linear(float pTimeStart, float pValueStart, float pTimeEnd, float pValueEnd)
		{
			float lSlope = pTimeEnd == pTimeStart ? 0f : (pValueEnd - pValueStart) / (pTimeEnd - pTimeStart);
			return new AnimationCurve(new Keyframe(pTimeStart, pValueStart, 0f, lSlope), new Keyframe(pTimeEnd, pValueEnd, lSlope, 0f));
		}

		public static AnimationCurve EaseInOut(float pTimeStart, float pValueStart, float pTimeEnd, float pValueEnd)
		{
			return new AnimationCurve(new Keyframe(pTimeStart, pValueStart, 0f, 0f), new Keyframe(pTimeEnd, pValueEnd, 0f, 0f));
		}

		/// <summary>Gives the key the mean of the slopes towards its neighbours, on both sides.</summary>
		public void SmoothTangents(int pIndex, float pWeight)
		{
			// pWeight is ignored in this stub; Unity uses it to weight the smoothed tangents.
			Keyframe lKey = m_Keys[pIndex];
			float lIn = pIndex > 0 ? Slope(m_Keys[pIndex - 1], lKey) : 0f;
			float lOut = pIndex < m_Keys.Length - 1 ? Slope(lKey, m_Keys[pIndex + 1]) : lIn;
			if (pIndex == 0)
			{
				lIn = lOut;
			}
			lKey.inTangent = (lIn + lOut) * 0.5f;
			lKey.outTangent = lKey.inTangent;
			m_Keys[pIndex] = lKey;
		}

		static float Slope(Keyframe pA, Keyframe pB)
		{
			return pB.time == pA.time ? 0f : (pB.value - pA.value) / (pB.time - pA.time);
		}

		public float Evaluate(float pTime)
		{
			if (m_Keys.Length == 0)
			{
				return 0f;
			}
			Keyframe lFirst = m_Keys[0];
			Keyframe lLast = m_Keys[m_Keys.Length - 1];
			if (m_Keys.Length == 1)
			{
				return lFirst.value;
			}
			float lSpan = lLast.time - lFirst.time;
			if (pTime < lFirst.time || pTime > lLast.time)
			{
				WrapMode lMode = pTime < lFirst.time ? preWrapMode : postWrapMode;
				if (lSpan <= 0f || (lMode != WrapMode.Loop && lMode != WrapMode.PingPong))
				{
					return pTime < lFirst.time ? lFirst.value : lLast.value;
				}
				float lOffset = pTime - lFirst.time;
				if (lMode == WrapMode.Loop)
				{
					pTime = lFirst.time + Mathf.Repeat(lOffset, lSpan);
				}
				else
				{
					float lCycle = Mathf.Repeat(lOffset, lSpan * 2f);
					pTime = lFirst.time + (lCycle > lSpan ? lSpan * 2f - lCycle : lCycle);
				}
			}
			int lIndex = 0;
			while (lIndex < m_Keys.Length - 2 && pTime > m_Keys[lIndex + 1].time)
			{
				lIndex++;
			}
			Keyframe lA = m_Keys[lIndex];
			Keyframe lB = m_Keys[lIndex + 1];
			float lDelta = lB.time - lA.time;
			if (lDelta <= 0f)
			{
				return lB.value;
			}
			if (float.IsInfinity(lA.outTangent) || float.IsInfinity(lB.inTangent))
			{
				return lA.value;
			}
			float lS = (pTime - lA.time) / lDelta;
			float lS2 = lS * lS;
			float lS3 = lS2 * lS;
			return (2f * lS3 - 3f * lS2 + 1f) * lA.value + (lS3 - 2f * lS2 + lS) * lA.outTangent * lDelta + (-2f * lS3 + 3f * lS2) * lB.value + (lS3 - lS2) * lB.inTangent * lDelta;
		}
	}

	[Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color pColor, float pTime)
		{
			color = pColor;
			time = pTime;
		}
	}

	[Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float pAlpha, float pTime)
		{
			alpha = pAlpha;
			time = pTime;
		}
	}

	/// <summary>Colour and alpha keys blended linearly; a new gradient is white and opaque.</summary>
	[Serializable]
	public class Gradient
	{
		GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public GradientColorKey[] colorKeys
		{
			get { return (GradientColorKey[])m_ColorKeys.Clone(); }
			set { SetKeys(value, m_AlphaKeys); }
		}

		public GradientAlphaKey[] alphaKeys
		{
			get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
			set { SetKeys(m_ColorKeys, value); }
		}

		public void SetKeys(GradientColorKey[] pColorKeys, GradientAlphaKey[] pAlphaKeys)
		{
			m_ColorKeys = (GradientColorKey[])pColorKeys.Clone();
			m_AlphaKeys = (GradientAlphaKey[])pAlphaKeys.Clone();
			Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time));
			Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time));
		}

		public Color Evaluate(float pTime)
		{
			Color lColor = Color.white;
			for (int i = 0; i < m_ColorKeys.Length; i++)
			{
				if (i == 0 || pTime >= m_ColorKeys[i].time)
				{
					lColor = m_ColorKeys[i].color;
				}
				if (i > 0 && pTime > m_ColorKeys[i - 1].time && pTime < m_ColorKeys[i].time)
				{
					float lT = (pTime - m_ColorKeys[i - 1].time) / (m_ColorKeys[i].time - m_ColorKeys[i - 1].time);
					lColor = Color.Lerp(m_ColorKeys[i - 1].color, m_ColorKeys[i].color, lT);
					break;
				}
			}
			float lAlpha = 1f;
			for (int i = 0; i < m_AlphaKeys.Length; i++)
			{
				if (i == 0 || pTime >= m_AlphaKeys[i].time)
				{
					lAlpha = m_AlphaKeys[i].alpha;
				}
				if (i > 0 && pTime > m_AlphaKeys[i - 1].time && pTime < m_AlphaKeys[i].time)
				{
					float lT = (pTime - m_AlphaKeys[i - 1].time) / (m_AlphaKeys[i].time - m_AlphaKeys[i - 1].time);
					lAlpha = Mathf.Lerp(m_AlphaKeys[i - 1].alpha, m_AlphaKeys[i].alpha, lT);
					break;
				}
			}
			lColor.a = lAlpha;
			return lColor;
		}
	}

	public class AnimationClip : Object
	{
		public float length { get; set; }

		public WrapMode wrapMode { get; set; }
	}

	/// <summary>A clip's playing state; its time runs with game time from when it was played.</summary>
	public class AnimationState
	{
		internal float m_StartTime;
		internal bool m_Playing;

		public AnimationClip clip { get; internal set; }

		public string name { get; internal set; }

		public float speed { get; set; } = 1f;

		public float weight { get; set; } = 1f;

		public bool enabled { get; set; }

		public WrapMode wrapMode { get; set; }

		/// <summary>As the engine's tracked references do: true when there is a state.</summary>
		public static implicit operator bool(AnimationState pState)
		{
			return pState != null;
		}

		public float length
		{
			get { return (object)clip == null ? 0f : clip.length; }
		}

		public float time
		{
			get { return m_Playing ? (Time.time - m_StartTime) * speed : 0f; }
			set { m_StartTime = Time.time - (speed == 0f ? 0f : value / speed); }
		}

		internal bool IsRunning(WrapMode pDefault)
		{
			WrapMode lMode = wrapMode == WrapMode.Default ? pDefault : wrapMode;
			return m_Playing && (lMode == WrapMode.Loop || lMode == WrapMode.PingPong || lMode == WrapMode.ClampForever || time < length);
		}
	}

	/// <summary>The legacy Animation component: the clips it holds (by name) and the one that plays.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		[SerializeField]
		List<AnimationClip> m_Clips = new List<AnimationClip>();
		Dictionary<string, AnimationState> m_States;

		public AnimationClip clip { get; set; }

		public WrapMode wrapMode { get; set; }

		/// <summary>
		/// Only stored in this stub, so nothing plays when the component starts; Unity plays the
		/// default clip at start when this is true.
		/// </summary>
		public bool playAutomatically { get; set; } = true;

		Dictionary<string, AnimationState> States
		{
			get
			{
				if (m_States == null)
				{
					m_States = new Dictionary<string, AnimationState>();
					foreach (AnimationClip lClip in m_Clips)
					{
						AddState(lClip, lClip.name);
					}
					if ((object)clip != null && !m_States.ContainsKey(clip.name))
					{
						AddState(clip, clip.name);
					}
				}
				return m_States;
			}
		}

		AnimationState AddState(AnimationClip pClip, string pName)
		{
			AnimationState lState = new AnimationState();
			lState.clip = pClip;
			lState.name = pName;
			lState.wrapMode = pClip.wrapMode;
			States[pName] = lState;
			return lState;
		}

		public AnimationState this[string pName]
		{
			get
			{
				AnimationState lState;
				return States.TryGetValue(pName, out lState) ? lState : null;
			}
		}

		public void AddClip(AnimationClip pClip, string pName)
		{
			// When the states are not built yet, they are built later under each clip's own name,
			// so pName is lost; Unity registers the clip under pName.
			m_Clips.Add(pClip);
			if (m_States != null)
			{
				AddState(pClip, pName);
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState lState in States.Values)
				{
					if (lState.IsRunning(wrapMode))
					{
						return true;
					}
				}
				return false;
			}
		}

		public bool IsPlaying(string pName)
		{
			AnimationState lState = this[pName];
			return lState != null && lState.IsRunning(wrapMode);
		}

		public bool Play()
		{
			return (object)clip != null && Play(clip.name);
		}

		public bool Play(PlayMode pMode)
		{
			return Play();
		}

		/// <summary>Plays the clip from its start and stops the others (the stand-in has one layer, so both modes stop all).</summary>
		public bool Play(string pName, PlayMode pMode)
		{
			return Play(pName);
		}

		/// <summary>Applies the current state to the object; the stand-in has no pose to apply.</summary>
		public void Sample()
		{
		}

		public bool Play(string pName)
		{
			AnimationState lState = this[pName];
			if (lState == null)
			{
				return false;
			}
			foreach (AnimationState lOther in States.Values)
			{
				lOther.m_Playing = false;
				lOther.enabled = false;
			}
			lState.m_Playing = true;
			lState.enabled = true;
			lState.m_StartTime = Time.time;
			return true;
		}

		public void CrossFade(string pName)
		{
			// Switches at once in this stub; Unity fades the other clips out over 0.3 seconds by
			// default.
			Play(pName);
		}

		public void CrossFade(string pName, float pFadeLength)
		{
			// pFadeLength is ignored here; Unity blends over that many seconds.
			Play(pName);
		}

		/// <summary>Plays the clip once the clip that plays now has run to its end (at once if none plays).</summary>
		public AnimationState PlayQueued(string pName)
		{
			float lStart = Time.time;
			foreach (AnimationState lOther in States.Values)
			{
				if (lOther.IsRunning(wrapMode) && lOther.speed > 0f)
				{
					lStart = Mathf.Max(lStart, lOther.m_StartTime + lOther.length / lOther.speed);
				}
			}
			AnimationState lState = this[pName];
			if (lState != null)
			{
				lState.m_Playing = true;
				lState.enabled = true;
				lState.m_StartTime = lStart;
			}
			return lState;
		}

		public AnimationState CrossFadeQueued(string pName, float pFadeLength)
		{
			// The fade length is ignored and the clip starts without blending; Unity fades it in
			// over pFadeLength.
			return PlayQueued(pName);
		}

		public void Stop()
		{
			foreach (AnimationState lState in States.Values)
			{
				lState.m_Playing = false;
				lState.enabled = false;
			}
		}

		public void Stop(string pName)
		{
			AnimationState lState = this[pName];
			if (lState != null)
			{
				lState.m_Playing = false;
				lState.enabled = false;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return new List<AnimationState>(States.Values).GetEnumerator();
		}
	}
}
