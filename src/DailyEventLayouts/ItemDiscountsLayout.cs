/*
 * Holds the labels, textures and sprites of an item discount layout; ResetValues blanks the
 * textures and sprite names and deactivates the object inside the sprite branch.
 */
namespace DailyEventLayouts
{
	using UnityEngine;

	public class ItemDiscountsLayout : MonoBehaviour
	{
		public UILabel discountLine0;
		public UILabel discountLine1;
		public UITexture[] layoutTextures;
		public UISprite[] layoutSprites;
		public UILabel bodyText;

		public void ResetValues()
		{
			if (layoutTextures != null)
				for (int i = 0; i < layoutTextures.Length; i++)
					layoutTextures[i].mainTexture = null;

			if (layoutSprites != null)
			{
				for (int i = 0; i < layoutSprites.Length; i++)
					layoutSprites[i].spriteName = string.Empty;
				gameObject.SetActive(false);
			}
		}
	}
}
