/*
 * Shows a target reticule that plays a scale bounce and takes its colour from the target's points
 * tier, or green when the distance is optimal.
 */
using UnityEngine;

public class ReticuleController : SingletonMonoBehaviour<ReticuleController>
{
    [SerializeField] TweenScale p_BounceIn;
    [SerializeField] Material p_ColourMaterial;

    void Awake()
    {
        base.Awake();
        // It starts hidden after registering as the singleton.
        gameObject.SetActive(false);
    }

    public void BounceIn(int lPointsRaw)
    {
        if (p_BounceIn)
        {
            p_BounceIn.ResetToBeginning();
            p_BounceIn.enabled = true;
        }

        if (p_ColourMaterial)
        {
            // Setting the colour on the shared material asset changes every renderer that uses it.
            p_ColourMaterial.color = TieredTargetController.Instance.GetTargetColour(lPointsRaw);
        }
    }

    public void SetOptimal(bool optimalDistance, int lPointsRaw)
    {
        if (p_ColourMaterial != null)
        {
            if (optimalDistance != false)
            {
                p_ColourMaterial.color = Color.green;
            }
            else
            {
                p_ColourMaterial.color = TieredTargetController.Instance.GetTargetColour(lPointsRaw);
            }
        }
    }
}
