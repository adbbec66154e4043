using UnityEngine;

/// <summary>
/// Stands in a model for another prefab, which the layer views draw in its place.
/// </summary>
public class ProxyPrefab : MonoBehaviour
{
	public GameObject prefab;
}
