/*
 * Slides the object back and forth along an axis from its starting local position, looping over a
 * fixed period shaped by a curve.
 */
using UnityEngine;

public class GenericMover : MonoBehaviour
{
	public Vector3 _axis;
	public float _lowerDistance;
	public float _upperDistance;
	public float _movementTime;
	public AnimationCurve _movementCurve;

	private float _angle;
	private float _timer;
	private Vector3 _positionRoot;
	private float _preCalculatedDistance;
	private Vector3 _t_position;

	void Start()
	{
		_timer = 0;
		_positionRoot = transform.localPosition;
		_t_position = _positionRoot;
		_preCalculatedDistance = _upperDistance - _lowerDistance;
	}

	void Update()
	{
		if( (_timer += Time.deltaTime) >= _movementTime )
			_timer -= _movementTime;

		float moveT = _movementCurve.Evaluate( _timer / _movementTime );
		// Maps the curve output onto the distance range, e.g. lower 1, upper 3 and curve value 0.5
		// give an offset of 2 along the axis.
		_angle = _lowerDistance + (_preCalculatedDistance * moveT);
		_t_position = _positionRoot + (_angle * _axis);
		transform.localPosition = _t_position;
	}
}
