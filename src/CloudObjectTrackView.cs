/*
 * Places a cloud model at a random sideways position and pins its height to the clouds
 * controller's current cloud height every frame.
 */
using UnityEngine;

public class CloudObjectTrackView : TrackObjectTrackView
{
    private CloudObjectModel p_CloudObjectModel;

    protected override void TakeModel()
    {
        base.TakeModel();
        p_CloudObjectModel = modelToken.GetCachedComponent<CloudObjectModel>();
        // LateUpdate is called directly, so the height is set before the first frame; x is then
        // drawn from -30 to 100.
        LateUpdate();
        Vector3 position = p_CloudObjectModel.transform.position;
        position.x = Random.Range(-30f, 100f);
        p_CloudObjectModel.transform.position = position;
    }

    protected override void ReturnModel()
    {
        p_CloudObjectModel = null;
        base.ReturnModel();
    }

    private void LateUpdate()
    {
        // Unity's bool conversion skips a model that was returned and nulled, or destroyed.
        if ((bool)p_CloudObjectModel)
        {
            Vector3 position = p_CloudObjectModel.transform.position;
            position.y = SingletonMonoBehaviour<CloudsController>.Instance.CloudHeight;
            p_CloudObjectModel.transform.position = position;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDrawGizmos()
    {
        DrawGizmos(false);
    }

    protected override void OnDrawGizmosSelected()
    {
        DrawGizmos(true);
    }
}
