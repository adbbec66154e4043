/*
 * Blinks the alpha of the assigned materials while a pickup of type p_PickupType runs out: above
 * 20% of its duration they stay opaque, and below that they toggle every 0.05 seconds.
 */
using UnityEngine;

public class PickupMaterialFlash : MonoBehaviour
{
    private const float kFlashTime = .05f;
	[SerializeField]
	private Material[] p_Materials;

	[SerializeField]
	private ePickups p_PickupType;

    private static readonly Color p_ColorOn = new Color( 1f, 1f, 1f, 1f );
    private static readonly Color p_ColorOff = new Color( 1f, 1f, 1f, 0f );

	private float p_CurrentTime;

	private BrivaRo.PickupManager.FFActivePickup p_PickupHandler;
	private bool p_Running;
    private bool p_ColorActive = true;

	private void SetMaterialColor()
	{
	    if (p_Materials != null)
	    {
	        for (var i = 0; i < p_Materials.Length; i++)
	        {
	            p_Materials[i].color = p_ColorActive ? p_ColorOn : p_ColorOff;
	        }	        
	    }
	}

	private void Update()
	{
		p_PickupHandler		= PickupManager.Instance.GetActivePickupHandler( p_PickupType );

		// While no pickup is active nothing is set, so the materials keep their last colour.
		if( null != p_PickupHandler && p_PickupHandler.TimeLeft > 0 )
		{
			// With a Duration of 10, for example, flashing starts once TimeLeft falls to 2 or
			// below.
			if( p_PickupHandler.TimeLeft > p_PickupHandler.Duration * .2f )
			{
                p_ColorActive   = true;
				SetMaterialColor();
			}
			else
			{
				p_CurrentTime -= Time.deltaTime;
				// p_CurrentTime starts at zero, so the first flashing frame toggles at once.
				if( p_CurrentTime <= 0f )
				{
				    p_ColorActive = !p_ColorActive;
				    p_CurrentTime = kFlashTime;
					SetMaterialColor();
				}
			}
		}
	}
}
