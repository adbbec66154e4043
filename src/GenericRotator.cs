/*
 * Swings the object's local rotation between two angles about an axis, looping over a fixed period
 * shaped by a curve.
 */
using UnityEngine;

public class GenericRotator : MonoBehaviour
{
	public Vector3 _axis;
	public float _minAngle;
	public float _maxAngle;
	public float _rotationTime;
	public AnimationCurve _rotationCurve;

	private float _angle;
	private float _timer;
	private Vector3 _rotationRoot;
	private float _preCalculatedAngle;
	private Vector3 _t_rotation;

	void Start()
	{
		_timer = 0;
		_rotationRoot = transform.localRotation.eulerAngles;
		_t_rotation = _rotationRoot;
		_preCalculatedAngle = _maxAngle - _minAngle;
	}

	void Update()
	{
		if( (_timer += Time.deltaTime) >= _rotationTime )
			_timer -= _rotationTime;

		float rotationT = _rotationCurve.Evaluate( _timer / _rotationTime );
		_angle = _minAngle + (_preCalculatedAngle * rotationT);
		// The scaled axis is added to the starting Euler angles, so axis (0,1,0) with angle 30
		// yields a 30 degree yaw from the start.
		_t_rotation = _rotationRoot + (_angle * _axis );
		transform.localRotation = Quaternion.Euler( _t_rotation );
	}
}
