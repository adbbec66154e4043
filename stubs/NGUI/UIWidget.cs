// Stand-in for NGUI's UIWidget: the base of labels, sprites and textures. Holds the colour, depth and
// size the code sets; its corners and bounds are computed from the size around the object's centre.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	[SerializeField]
	private Color m_Color = Color.white;
	[SerializeField]
	private int m_Depth;
	[SerializeField]
	private int m_Width = 100;
	[SerializeField]
	private int m_Height = 100;

	public Color color
	{
		get { return m_Color; }
		set { m_Color = value; }
	}

	public float alpha
	{
		get { return m_Color.a; }
		set { m_Color.a = value; }
	}

	public int depth
	{
		get { return m_Depth; }
		set { m_Depth = value; }
	}

	public int width
	{
		get { return m_Width; }
		set { m_Width = value; }
	}

	public int height
	{
		get { return m_Height; }
		set { m_Height = value; }
	}

	/// <summary>
	/// Bottom-left, top-left, top-right and bottom-right in the widget's own space.
	/// </summary>
	public Vector3[] localCorners
	{
		get
		{
			float lX = m_Width * 0.5f;
			float lY = m_Height * 0.5f;
			return new Vector3[] { new Vector3(-lX, -lY, 0f), new Vector3(-lX, lY, 0f), new Vector3(lX, lY, 0f), new Vector3(lX, -lY, 0f) };
		}
	}

	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] lCorners = localCorners;
			for (int i = 0; i < lCorners.Length; i++)
			{
				lCorners[i] = transform.TransformPoint(lCorners[i]);
			}
			return lCorners;
		}
	}

	/// <summary>
	/// The widget's corners in the space of pRelativeTo.
	/// </summary>
	public Bounds CalculateBounds(Transform pRelativeTo)
	{
		Vector3[] lCorners = worldCorners;
		Bounds lBounds = new Bounds(pRelativeTo.InverseTransformPoint(lCorners[0]), Vector3.zero);
		for (int i = 1; i < lCorners.Length; i++)
		{
			lBounds.Encapsulate(pRelativeTo.InverseTransformPoint(lCorners[i]));
		}
		return lBounds;
	}
}
