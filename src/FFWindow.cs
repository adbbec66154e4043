using UnityEngine;

/// <summary>
/// A child window of a menu: opening shows it, closing hides it.
/// </summary>
public class FFWindow : MonoBehaviour
{
	public void OpenWindow()
	{
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Closes the window when pName is its own name.
	/// </summary>
	public void CloseWindow(string pName)
	{
		if (pName == name)
		{
			gameObject.SetActive(false);
		}
	}
}
