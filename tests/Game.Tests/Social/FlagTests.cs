using UnityEngine;
using Xunit;

/// <summary>
/// The country flag the player wears, picked from the flags bundle.
/// </summary>
public class FlagTests
{
	[Fact]
	public void FlagsAreListedByCountryNameAndThePickedOneIsSaved()
	{
		MatchScene.Create();
		foreach (string lCountry in new[] { "gb", "de", "fr" })
		{
			Resources.Add("flags/" + lCountry, new Texture2D(4, 4) { name = lCountry });
		}
		GameObject lRow = EngineLoop.CreatePrefab("FlagRow");
		new GameObject("Name", typeof(UILabel)).transform.SetParent(lRow.transform, false);
		new GameObject("Flag", typeof(UITexture), typeof(UIButton)).transform.SetParent(lRow.transform, false);
		FlagSelection lScreen = SocialWorld.Add<FlagSelection>("FlagSelection", s => s.m_languageRowPrefab = lRow);
		SettingsScreen lSettings = SocialWorld.Add<SettingsScreen>("Settings");

		lSettings.ChangeCountryCallback();
		EngineLoop.Step(3);
		UILabel[] lNames = lScreen.m_table.GetComponentsInChildren<UILabel>();
		Assert.Equal(new[] { "country de", "country fr", "country gb" }, System.Array.ConvertAll(lNames, l => l.text));
		lNames[1].transform.parent.GetComponentInChildren<UIButton>().SendMessage("OnClick");

		SocialWorld.NoExceptions();
		string lFlag;
		Assert.True(User.Instance.GetSetting("Flag", out lFlag));
		Assert.Equal("fr", lFlag);
		Assert.Equal("fr", lScreen.m_CurrentFlagTexture.name);
		Assert.False(lScreen.IsScreenActive);
	}
}
