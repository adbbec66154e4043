using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene and one frame loop, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestSetup
{
	/// <summary>
	/// The game keeps some saved values in static caches (the tutorial locks, the game stats, the track's services, the double-coins offer's store items, the
	/// T-shirt editor's flag) and the score's listeners (the HUD's) in static events; each test's engine reset, which starts the saves afresh, drops them
	/// too, as a new start of the game would.
	/// </summary>
	[ModuleInitializer]
	internal static void ClearStaticCaches()
	{
		EngineLoop.Resetting += () =>
		{
			const BindingFlags kStatic = BindingFlags.Static | BindingFlags.NonPublic;
			typeof(TutorialController).GetField("m_TutorialLocks", kStatic).SetValue(null, null);
			typeof(TutorialController).GetField("m_LoadedLockValues", kStatic).SetValue(null, false);
			typeof(TutorialController).GetField("m_LoadedOrderValues", kStatic).SetValue(null, false);
			typeof(TutorialController).GetField("m_SequentialUnlockContribution", kStatic).SetValue(null, new CachedInt("SequentialUnlockContribution", 0));
			typeof(GameStats).GetField("m_Stats", kStatic).SetValue(null, null);
			typeof(StaticTrackServiceProvider).GetField("m_Instance", kStatic).SetValue(null, null);
			typeof(DoubleCoinsPromoPopup).GetField("m_StoreItem", kStatic).SetValue(null, null);
			typeof(DoubleCoinsPromoPopup).GetField("m_NonDiscountItem", kStatic).SetValue(null, null);
			TShirtEditorController.EditorActive = false;
			foreach (FieldInfo lEvent in typeof(GamePoints).GetFields(BindingFlags.Static | BindingFlags.Public))
			{
				if (typeof(System.Delegate).IsAssignableFrom(lEvent.FieldType))
				{
					lEvent.SetValue(null, null);
				}
			}
		};
	}
}
