/*
 * Maps theme enum values to resource contexts, and only Day has one. Each lookup walks kAllThemes,
 * a one-element array holding the enum's zero value. String lookups compare the input against enum
 * names. Validation requires the day context to have at least one entry.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;

[System.Serializable]
public class ThemeData : ValidationUtility.IValidatable
{
	public static ThemeEnum[] kAllThemes = new ThemeEnum[1];

	public string identifier;
	[SerializeField]
	[Tooltip("This should match the prefix of the theme's effect names in EffectsManager that match the theme. eg Tokyo or Vegas "),]
	public string transitionEffectsPrefix;

	[FormerlySerializedAs("dayThemeContext")]
	[Header("~ Theme Contexts~")]
	public ResourceMan.Context				day;

	public ResourceMan.Context				GetThemeContext(ThemeEnum pTheme)
	{
		switch (pTheme)
		{
			case ThemeEnum.Day: return day;
			case ThemeEnum.None: return null;
		}
		return null;
	}

	public List<ResourceMan.Context>	GetUniqueContexts()
	{
		List<ResourceMan.Context>				lRet					= new List<ResourceMan.Context>();

		for (int i = 0; i < kAllThemes.Length; i++)
		{
			ResourceMan.Context				lThemeContext			= GetThemeContext(kAllThemes[i]);
			// Contains removes duplicates by equality, so themes that share a context list it only
			// once.
			if (!lRet.Contains(lThemeContext))
				lRet.Add(lThemeContext);
		}

		return lRet;
	}

	public List<string>	GetUniqueThemeNames()
	{
		List<string>				lRet					= new List<string>();

		for (int i = 0; i < kAllThemes.Length; i++)
		{
			ResourceMan.Context				lThemeContext			= GetThemeContext(kAllThemes[i]);
			// Flattens the entries of every context and keeps the first occurrence of each string,
			// in order.
			for (int contextIndex = 0; contextIndex < lThemeContext.count; contextIndex++)
			{
				if (!lRet.Contains(lThemeContext[contextIndex]))
					lRet.Add(lThemeContext[contextIndex]);
			}
		}

		return lRet;
	}

	public ResourceMan.Context	FindTrackLayerVisualisation(string lTheme)
	{
		ThemeEnum?				lChosenTheme		= null;
		// If names repeat, the last match wins, and a string that matches no theme returns null.
		for (int i = 0; i < kAllThemes.Length; i++)
		{
			if (lTheme == kAllThemes[i].ToString())
				lChosenTheme = kAllThemes[i];
		}

		if (lChosenTheme != null)
		{
			return GetThemeContext(lChosenTheme.Value);
		}

		return null;
	}

	public void RunValidation()
	{
		if (day.count == 0)
		{
			throw new ValidationException("Day Theme Context hasn't been set.", null);
		}
	}
}
