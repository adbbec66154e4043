/*
 * Holds a daily event layout's body label and a body texture or sprite; ResetValues blanks
 * whichever of these are assigned and deactivates the object.
 */
namespace DailyEventLayouts
{
	using UnityEngine;

	public class DefaultLayout : MonoBehaviour
	{
		// Label Objects
		public UILabel bodyText;

		[Tooltip("BodyTexture or BodySprite may be used.")]
		public UITexture bodyTexture;

		// Sprite Object
		[Tooltip("BodyTexture or BodySprite may be used.")]
		public UISprite bodySprite;

		#region Methods

		public void ResetValues()
		{
			if (bodyText != null) bodyText.text = null;
			if (bodyTexture != null) bodyTexture.mainTexture = null;
			if (bodySprite != null) bodySprite.spriteName = null;

			gameObject.SetActive(false);
		}

		#endregion
	}
}
