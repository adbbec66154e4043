/*
 * A coin pickup that registers with PickupManager for its lifetime and, each pickup update, spins
 * about the Y axis with a phase set by its flat distance from the world origin. It turns its glow
 * quad toward the camera and scales it by squared camera distance, hiding it beyond the far limit.
 * SetFootballMode swaps the coin model for an optional football model.
 */
using System;
using BrivaRo.PickupManager;
using UnityEngine;

public class CoinPickup : PickupBase
{
  /// <summary>
  /// Degrees per second of spin; static, so shared by every coin.
  /// </summary>
  public static float rotationSpeed = 180.0f;
  public static float offsetFactor = 10.0f;

  [Header( "~ Setup ~" )]
  public Transform coinTransform;

  public MeshRenderer glowRenderer;

  public GameObject coinModel;

  public GameObject footballModel;

  [NonSerialized]
  [Header( "~Internal~" )]
  public Transform glowTrans;

  public float distance;

  public float localRotOffset;

  public override void Awake()
  {
    base.Awake();
    // Stores itself in the base's m_CoinPickup before registering with the manager.
    m_CoinPickup = this;
    glowTrans = glowRenderer.transform;
    SetFootballMode( false );
    PickupManager.Instance.RegisterCoin( this );
  }

  public override void OnDestroy()
  {
    PickupManager.Instance.DeregisterCoin( this );
    base.OnDestroy();
  }

  public void SetFootballMode( bool pEnabled )
  {
    coinModel.SetActive( !pEnabled );
    if ( footballModel != null )
    {
      footballModel.SetActive( pEnabled );
    }
  }

  public override void OnPickup()
  {
    base.OnPickup();
    PickupManager.Instance.AchievementMagnet( this );
  }

  public override void OnEnable()
  {
    base.OnEnable();
    // Distance in the XZ plane from the origin, measured only on enable, so a coin moved while
    // enabled keeps its old phase.
    distance = Vector3.Distance( new Vector3( coinTransform.position.x, 0.0f, coinTransform.position.z ), Vector3.zero );
  }

  public override void OnDisable()
  {
    base.OnDisable();
  }

  public override void OnPickupUpdate()
  {
    base.OnPickupUpdate();

    // Squared, because dist below is a SqrMagnitude.
    float min = PickupManager.Instance.m_MinCoinGlowDist * PickupManager.Instance.m_MinCoinGlowDist;
    float max = PickupManager.Instance.m_MaxCoinGlowDistance * PickupManager.Instance.m_MaxCoinGlowDistance;
    float rot = 0.0f;
    float dist = 0.0f;
    float factor = 0.0f;
    float scale = 0.0f;

    Vector3 cameraPos = CameraController.Instance.mainCameraTransform.position;
    Vector3 oneScalar = Vector3.one;

    if ( ( m_BehaviourFlags & PickupBase.eBehaviour.NoCoinRotation ) == 0 )
    {
      // Example: with speed 180, offsetFactor 10, distance 3 and offset 0, the angle at time 0 is
      // 30° and grows 180° per second.
      rot = rotationSpeed * Time.time + distance * offsetFactor + localRotOffset;
      coinTransform.rotation = Quaternion.Euler( 0.0f, rot, 0.0f );

      if ( glowTrans != null && glowRenderer != null )
      {
        glowTrans.rotation = Quaternion.LookRotation( glowTrans.position - cameraPos );
        dist = Vector3.SqrMagnitude( glowTrans.position - cameraPos );

        // Example: with limits 10 and 20 (squared 100 and 400) and a squared distance of 250,
        // factor is 0.5. At factor 1 the glow hides, and scale moves from the max glow scale up
        // close to the min scale far away.
        factor = Mathf.Clamp01( ( dist - min ) / ( max - min ) );

        glowRenderer.enabled = factor < 1.0f;
        scale = Mathf.Lerp( PickupManager.Instance.m_MinCoinGlowScale,
                            PickupManager.Instance.m_MaxCoinGlowScale,
                            ( 1.0f - factor ) );

        glowTrans.localScale = oneScalar * scale;
      }
    }
  }
}
