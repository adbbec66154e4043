using System.Collections.Generic;
using MiniJSON;
using Xunit;

/// <summary>
/// A mission group saved as the mission manager saves it (written with JSONBuilder, read with
/// MiniJSON): each mission's progress reads back, whole numbers included.
/// </summary>
public class MissionJsonTests
{
	private static Mission CoinMission()
	{
		return new Mission { m_Name = "Coins", m_ScalingTarget = new[] { 20 } };
	}

	[Fact]
	public void EachMissionsProgressReadsBackFromTheSavedGroup()
	{
		MissionGroup lGroup = new MissionGroup { m_debugName = "Group \"0\"" };
		for (int i = 0; i < MissionGroup.MISSIONS_PER_GROUP; i++)
		{
			lGroup.PushMission(CoinMission());
		}
		lGroup.Missions[1].SetFromUserStore(5, false);
		lGroup.Missions[2].SetFromUserStore(0, true);
		JSONBuilder lJson = new JSONBuilder(256);

		lGroup.ToJSON(lJson);

		Dictionary<string, object> lSaved = (Dictionary<string, object>)Json.Deserialize(lJson.ToString());
		Assert.Equal("Group \"0\"", lSaved["m_debugName"]);
		List<object> lMissions = (List<object>)lSaved["m_missions"];
		Assert.Equal(MissionGroup.MISSIONS_PER_GROUP, lMissions.Count);
		float[] lCounters = { 0f, 15f, 20f };
		for (int i = 0; i < lMissions.Count; i++)
		{
			Mission lRestored = CoinMission();
			lRestored.RestoreFromJSON((Dictionary<string, object>)lMissions[i]);
			Assert.Equal(lCounters[i], lRestored.CurrentCounter);
		}
	}
}
