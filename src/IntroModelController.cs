/*
 * Exposes two inspector-assigned references, a UV animator and a carpet position transform,
 * through read-only properties.
 */
using UnityEngine;

public class IntroModelController : MonoBehaviour
{

	[SerializeField]
	private AnimateUVs _UVAnimator;

	public AnimateUVs carpetAnimator { get { return this._UVAnimator;} }

	[SerializeField]
    private Transform _PeteCarpetPosition;

    public Transform peteCarpetPosition { get { return _PeteCarpetPosition; } }
}
