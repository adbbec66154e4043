/*
 * Turns an object to face along the line from the main camera every frame. Meanwhile its first
 * child rocks around Z and bobs on Y, both driven by animation curves sampled at the time since
 * the object was last enabled. The camera transform is cached once in a static field shared by
 * every instance. SetLetter writes one character into both the foreground and background labels,
 * which Awake finds by name.
 */
using UnityEngine;

public class LetterPickupBounce : MonoBehaviour
{
	private static Transform		m_Camera = null;

	private void Start()
	{
		if (m_Camera == null)
			m_Camera = SingletonMonoBehaviour<CameraController>.Instance.mainCameraTransform;
	}

	public AnimationCurve   m_YBounce;
	public AnimationCurve   m_ZRotate;

	public float			m_YBounceScale		= 0.2f;
	public float			m_ZRotateScale		= 5;

	Transform               m_Transform;
	Transform               m_TransformChild;
	float                   m_Time;

	UILabel					m_foreground;
	UILabel					m_background;

	void Awake()
	{
		m_Transform = transform;
		m_TransformChild = transform.GetChild(0);

		Transform child = Transform_FindInChildren.FindInChildren(m_Transform, "Foreground");
		m_foreground = child.gameObject.GetComponent<UILabel>();

		child = Transform_FindInChildren.FindInChildren(m_Transform, "Background");
		m_background = child.gameObject.GetComponent<UILabel>();
	}

	void OnEnable()
	{
		m_Time = 0;		
	}

	void Update()
	{
		if(m_Camera != null)
		{
			// Points the forward axis along the camera-to-object direction.
			m_Transform.rotation = Quaternion.LookRotation( m_Transform.position - m_Camera.position );

			float zRot = m_ZRotate.Evaluate(m_Time) * m_ZRotateScale;
			m_TransformChild.localRotation = Quaternion.Euler(0, 0, zRot);

			float yPos = m_YBounce.Evaluate(m_Time) * m_YBounceScale;
			m_TransformChild.localPosition = new Vector3(m_TransformChild.localPosition.x, yPos, m_TransformChild.localPosition.z);
			// Time only resets in OnEnable, so past a curve's last key its wrap mode decides the
			// motion.
			m_Time += Time.deltaTime;
		}
	}

	internal void SetLetter(char v)
	{
		m_foreground.text = v.ToString();
		m_background.text = v.ToString();
	}
}
