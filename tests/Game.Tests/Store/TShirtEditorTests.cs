using UnityEngine;
using Xunit;

/// <summary>
/// The T-shirt editor, a scene of its own that the host opens (--scene TShirtEditor): a flag picked
/// from the flags bundle, its layout edited in the inputs and saved for the country.
/// </summary>
public class TShirtEditorTests
{
	[Fact]
	public void PickedFlagsLayoutIsEditedAndSavedForItsCountry()
	{
		EngineLoop.Reset();
		EngineLoop.SceneLoader = Program.LoadScene;
		UnityEngine.SceneManagement.SceneManager.LoadScene(TShirtEditorScene.kName);
		TShirtEditorController lEditor = null;
		BootTests.StepUntil(() => (lEditor = Object.FindObjectOfType<TShirtEditorController>()) != null && lEditor.GetComponentsInChildren<UIButton>().Length > 8);

		UIButton lFrance = System.Array.Find(lEditor.GetComponentsInChildren<UIButton>(), b => b.transform.parent.GetComponentInChildren<UITexture>() != null
			&& b.transform.parent.GetComponentInChildren<UITexture>().mainTexture.name == "fr");
		UIScene.Click(lFrance);
		Assert.Equal(180f, lEditor.activeData.front.rotation);
		Assert.Equal("fr", UISingletonScreen<FlagSelection>.Instance.m_CurrentFlagTexture.name);
		foreach (string[] lEdit in new[] { new[] { "rotationField", "450" }, new[] { "scale", "30" }, new[] { "uOffset", "0.5" } })
		{
			UIInput lInput = lEditor.transform.Find(lEdit[0] + "/Input").GetComponent<UIInput>();
			lInput.value = lEdit[1];
			lInput.Submit();
		}
		UIScene.Click(lEditor.transform.Find("SaveAs").GetComponent<UIButton>());

		// Typed angles wrap to a turn, scale and offsets are clamped, and each slider follows its input.
		TShirtData lSaved = TShirtDataManager.Instance.GetData("Jalrania", "Kit_Home", "fr");
		Assert.Equal(new[] { 90f, 20f, 20f, 0.5f }, new[] { lSaved.front.rotation, lSaved.front.textureScale.x, lSaved.front.textureScale.y, lSaved.front.uvoffset.x });
		Assert.Equal(0.75f, lEditor.transform.Find("uOffset/Slider").GetComponent<UISlider>().value);
		Assert.Equal(180f, TShirtDataManager.Instance.GetData("Jalrania", "Kit_Home", "de").front.rotation);
		Assert.Contains("\"Country\": \"fr\"", System.IO.File.ReadAllText(Application.streamingAssetsPath + "/TShirtData.json"));
		Assert.Empty(EngineLoop.Errors.FindAll(e => e.Contains("Exception")));
	}
}
