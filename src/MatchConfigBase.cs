/*
 * Turns a matchmaking config's Extras into obscured, read-only match settings tagged with a
 * category. The Name string and the five integer fields ReviveLimit, MatchDuration, SeedMin,
 * SeedMax and PrimaryTimeout are required, and the constructor throws as soon as one is missing,
 * empty or not readable as the requested type. GetRandomSeed then draws from the parsed seed
 * range.
 */
using UnityEngine;

public class MatchConfigBase
{
	#region Properties
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString Category		{ get; private set; }
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredString name			{ get; private set; }
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt revives				{ get; private set; }
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt duration			{ get; private set; }
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt seedMin				{ get; private set; }
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt seedMax				{ get; private set; }
	public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt primaryTimeout		{ get; private set; }
	#endregion Properties
	#region Constructor
	public MatchConfigBase(string lCategory, FuzzNetClient.Matchmaking.Matchmaking.MatchmakingConfig lRaw)
	{
		Category					= lCategory;
		string lName = null;
		if(!lRaw.Extras.TryGetValue<string>("Name", out lName) || string.IsNullOrEmpty(lName))
			throw new System.Exception("[MatchConfigBase] Tried to parse MatchmakingConfig but had missing or invalid 'Name' field.");
		// name must be assigned before any GetInt call, because GetInt puts it in its error
		// message.
		name						= lName;
		revives						= GetInt(lRaw, "ReviveLimit");
		duration					= GetInt(lRaw, "MatchDuration");
		seedMin						= GetInt(lRaw, "SeedMin");
		seedMax						= GetInt(lRaw, "SeedMax");
		primaryTimeout				= GetInt(lRaw, "PrimaryTimeout");
	}
	#endregion Constructor
	#region Methods
	/// <summary>
	/// Returns the integer under lName or throws; there is no default, so every key read through
	/// this is mandatory.
	/// </summary>
	protected int GetInt(FuzzNetClient.Matchmaking.Matchmaking.MatchmakingConfig lRaw, string lName)
	{
		int lValue = 0;
		if(!lRaw.Extras.TryGetValue<int>(lName, out lValue))
			throw new System.Exception(string.Format("[MatchConfigBase] {0}: Tried to parse MatchmakingConfig but had missing or invalid '{1}' field.", name, lName));
		return lValue;
	}
	
	public int GetRandomSeed()
	{
		// The int overload of Random.Range excludes its maximum, so seedMin 10 and seedMax 20
		// gives 10 through 19; equal bounds return seedMin.
		return UnityEngine.Random.Range((int)seedMin, (int)seedMax);
	}
	#endregion Methods
}
