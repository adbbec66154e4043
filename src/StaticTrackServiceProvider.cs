/*
 * Lazily created single instance. On the first Get it caches the game's singleton managers and
 * logs an error for each one that is missing. The lookup runs only once, so a manager that appears
 * after the first Get is never picked up and its property stays null.
 */
using UnityEngine;
public class StaticTrackServiceProvider
{
	private const double kMinEditorUpdatePrefabsTime = 1;
	private double m_LastLoadTime;

	public static StaticTrackServiceProvider Get()
	{
		if (m_Instance == null)
		{
			m_Instance = new StaticTrackServiceProvider();
			m_Instance.GetServices();
		}
		else
		{
		}

		return m_Instance;
	}

	private void GetServices()
	{
		gameController = SingletonMonoBehaviour<GameController>.Instance;
		playerController = SingletonMonoBehaviour<PlayerController>.Instance;
		pickupManager = PickupManager.Instance;
		placeholderPickupManager = (PlaceholderPickupMgr)SingletonMonoBehaviour<PlaceholderPickupMgr>.Instance;
		trackParticleMgr = (TrackParticleMgr)SingletonMonoBehaviour<TrackParticleMgr>.Instance;

		// A missing manager is only logged, not thrown, so callers can still get null from these
		// properties.
		if (gameController == null)
		{
			Debug.LogError("Expected gameController to be created by now");
		}
		if (playerController == null)
		{
			Debug.LogError("Expected hugoController to be created by now");
		}
		if (pickupManager == null)
		{
			Debug.LogError("Expected pickupManager to be created by now");
		}
		if (placeholderPickupManager == null)
		{
			Debug.LogError("Expected placeholderPickupManager to be created by now");
		}
		if (trackParticleMgr == null)
		{
			Debug.LogError("Expected trackParticleManager to be created by now");
		}
	}

	private static StaticTrackServiceProvider m_Instance;

	public PlayerController playerController { get; private set; }
	public GameController gameController { get; private set; }
	public PickupManager pickupManager { get; private set; }
	public PlaceholderPickupMgr placeholderPickupManager { get; private set; }
	public TrackParticleMgr trackParticleMgr { get; private set; }
}
