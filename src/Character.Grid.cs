    using UnityEngine;
    using FuzzNetClient.Store.Core;
    using FuzzNetClient.HugoTrollRace2.StoreItems;

    /// <summary>
    /// The outfit carousels: one tile a store item, and equipping the chosen item.
    /// </summary>
    public partial class Character
    {
        /// <summary>
        /// Lays one tile a store item of the front that this character can wear, is enabled and
        /// is not hidden, named "&lt;category&gt;_&lt;item id&gt;" plus lNamePostfix, with its
        /// thumbnail ("Characters/&lt;character&gt;/Thumbnails/&lt;item&gt;" plus lThumbPostfix)
        /// and, when not owned, its coin or gem cost. Centres the grid on the item named
        /// lCurrentItemName and returns it, else the first tile's item; null for no front or no
        /// tile.
        /// </summary>
        private StoreItem FillGrid(FFGridWrap lGrid, StoreFront lStoreFront, string lCategory, GameObject lItemPrefab, string lNamePostfix, string lCharacterName, string lCurrentItemName, string lThumbPostfix)
        {
            if (lStoreFront == null)
            {
                return null;
            }

            StoreItem lCurrentItem = null;
            string lCurrentTile = null;

            for (int i = 0; i < lStoreFront.Items.Length; i++)
            {
                StoreItem lItem = lStoreFront.Items[i];
                if (!lItem.ItemEnabled || !lItem.CheckCharacter(lCharacterName) || CharacterManager.CheckHidden(lItem))
                {
                    continue;
                }

                GameObject lTile = Instantiate(lItemPrefab);
                lTile.name = string.Format("{0}_{1}{2}", lCategory, lItem.ItemId, lNamePostfix);
                Generic.ObjectAttach(lTile.transform, lGrid.transform);
                lTile.SetActive(true);

                UITexture lThumbnail = lTile.GetComponentInChildren<UITexture>(true);
                if (lThumbnail != null)
                {
                    lThumbnail.mainTexture = Resources.Load<Texture2D>(string.Format("Characters/{0}/Thumbnails/{1}{2}", lCharacterName, lItem.Name, lThumbPostfix));
                }

                bool lOwned = lItem.Costs.Length == 0 || User.Instance.CheckPurchase(lItem.ItemId);
                if (!lOwned && lItem.Costs[0] is CoinPackage)
                {
                    SetOutfitCost(lTile.transform, ((CoinPackage)lItem.Costs[0]).decryptedCoins.ToString("n0"), lItem.IsDiscounted);
                }
                else if (!lOwned && lItem.Costs[0] is GemPackage)
                {
                    SetOutfitCost(lTile.transform, ((GemPackage)lItem.Costs[0]).decryptedGems.ToString("n0"), lItem.IsDiscounted);
                }
                SetMarker(lTile.transform, "Label Discount", !lOwned && lItem.IsDiscounted);
                if (lOwned)
                {
                    SetMarker(lTile.transform, "Sprite DailyEvent", false);
                }

                // The first tile stands until the saved item is found.
                if (lCurrentItem == null || (lItem.Name == lCurrentItemName && lCurrentItem.Name != lCurrentItemName))
                {
                    lCurrentItem = lItem;
                    lCurrentTile = lTile.name;
                }
            }

            if (lCurrentTile != null)
            {
                lGrid.CenterOnChild(lCurrentTile);
            }

            return lCurrentItem;
        }

        private static void SetMarker(Transform lRoot, string lName, bool lActive)
        {
            Transform lMarker = lRoot.Find(lName);
            if (lMarker != null)
            {
                lMarker.gameObject.SetActive(lActive);
            }
        }

        /// <summary>
        /// Wears the item: it becomes the saved choice of its category, which the character is
        /// built from when the menu closes.
        /// </summary>
        private void EquipItem(StoreItem lItem, string lCategory)
        {
            User.Instance.SetSetting(string.Format("Outfit_{0}_{1}", CharacterManager.Instance.CharacterName, lCategory), lItem.Name);
        }
    }
