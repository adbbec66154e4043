/*
 * Holds an outfit's bone names and two ball attachment transforms assigned in the inspector; both
 * getters report an unassigned transform to two loggers but still return null.
 */
using UnityEngine;

public class OutfitItem : MonoBehaviour
{
  public string[] bones;

  [SerializeField]
  Transform p_BallBone;
  [SerializeField]
  Transform p_BallBoneFlying;

  public Transform ballBone
  {
    get 
    {
      if(p_BallBone == null)
      {
        Debug.LogError("[OutfitItem] Has no ball bone");
        // Each get logs again, so a caller polling every frame repeats the error every frame.
        MoonBug.LogError("[OutfitItem] Has no ball bone", false);
      }
      return p_BallBone;
    }
  }

  public Transform ballBoneFlying
  {
    get 
    {
      if(p_BallBoneFlying == null)
      {
        Debug.LogError("[OutfitItem] Has no ball bone flying");
        MoonBug.LogError("[OutfitItem] Has no ball bone flying", false);
      }
      return p_BallBoneFlying;
    }
  }
}
