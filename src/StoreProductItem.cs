/*
 * Binds one store product tile's NGUI widgets so a store screen can fill and toggle them. Button
 * and label getters find their component under the assigned roots on first use and cache it. The
 * product label getters switch their label on each time they are read. ShowBuyButton and
 * ShowDoubleButton show or hide a button root and write captions through the cached labels, while
 * upgrade bars and the long-description button are toggled on their own.
 */
using UnityEngine;
using FuzzNetClient.Store.Core;

public class StoreProductItem : MonoBehaviour
{
    public StoreItem storeItem;
    public UISprite productImage;
    public UILabel m_ProductName;
    public UILabel m_ProductNamedDescription;
    public UILabel m_ProductUnnamedDescription;
    public UILabel m_ProductUpgradeDescription;
    public UILabel m_ProductAmount;

    public UIButton productLongDescriptionButton;
    public UISprite costIcon;
    public UILabel costText;

    public GameObject m_BuyButtonRoot;
    public GameObject m_CollectButtonRoot;
    public GameObject m_DoubleButtonRoot;

    public UISprite[] upgradeButtons;
    public GameObject upgradeBackground;

    /// <summary>
    /// The buy, collect and paired-A getters each cache into their own field.
    /// </summary>
    private UIButton _buyButton1;
    private UIButton _buyButton2;
    private UIButton _collectButton;
    private UIButton _doubleButtonA;

    /// <summary>
    /// The buy, collect, paired-A and paired-B labels each cache into their own field.
    /// </summary>
    private UILabel _buyButton1Label;
    private UILabel _buyButton2Label;
    private UILabel _doubleButtonALabel;
    private UILabel _collectButtonLabel;

    public UIButton BuyButton
    {
        get
        {
            // Unity's null check also treats a destroyed component as null, so a destroyed cached
            // button is looked up again. Passing true includes inactive children, so this works
            // while the root is hidden; with no UIButton under the root, indexing [0] throws.
            if (_buyButton1 == null)
            {
                _buyButton1 = (UIButton)m_BuyButtonRoot.GetComponentsInChildren<UIButton>(true)[0];
            }
            return _buyButton1;
        }
    }

    public UILabel BuyButtonLabel
    {
        get
        {
            if (_buyButton1Label == null)
            {
                // Takes the first UILabel found under the buy button, counting inactive objects
                // and the button's own object.
                _buyButton1Label = BuyButton.GetComponentsInChildren<UILabel>(true)[0];
            }
            return _buyButton1Label;
        }
    }

    public UIButton CollectButton
    {
        get
        {
            if (_collectButton == null)
            {
                _collectButton = (UIButton)m_CollectButtonRoot.GetComponentsInChildren<UIButton>(true)[0];
            }
            return _collectButton;
        }
    }

    public UILabel CollectButtonLabel
    {
        get
        {
            if (_collectButtonLabel == null)
            {
                _collectButtonLabel = CollectButton.GetComponentsInChildren<UILabel>(true)[0];
            }
            return _collectButtonLabel;
        }
    }

    public UIButton DoubleButtonA
    {
        get
        {
            if (_doubleButtonA == null)
            {
                // Find searches only direct children of the paired root by exact name; if
                // "ButtonA" is absent, Find returns null and this line throws.
                _doubleButtonA = (UIButton)m_DoubleButtonRoot.transform.Find("ButtonA").GetComponentsInChildren<UIButton>(true)[0];
            }
            return _doubleButtonA;
        }
    }

    public UILabel DoubleButtonALabel
    {
        get
        {
            if (_doubleButtonALabel == null)
            {
                _doubleButtonALabel = DoubleButtonA.GetComponentsInChildren<UILabel>(true)[0];
            }
            return _doubleButtonALabel;
        }
    }

    public UIButton DoubleButtonB
    {
        get
        {
            // Paired button B caches in _buyButton2 and its label in _buyButton2Label, looked up
            // under the "ButtonB" child.
            if (_buyButton2 == null)
            {
                _buyButton2 = (UIButton)m_DoubleButtonRoot.transform.Find("ButtonB").GetComponentsInChildren<UIButton>(true)[0];
            }
            return _buyButton2;
        }
    }

    public UILabel DoubleButtonBLabel
    {
        get
        {
            if (_buyButton2Label == null)
            {
                _buyButton2Label = DoubleButtonB.GetComponentsInChildren<UILabel>(true)[0];
            }
            return _buyButton2Label;
        }
    }


    public UILabel ProductName
    {
        get
        {
            // Reading this property activates the label's GameObject whenever the field is
            // assigned, so read it only when the label should show; an unassigned field returns
            // null without throwing.
            if (m_ProductName) m_ProductName.gameObject.SetActive(true);
            return m_ProductName;
        }
    }

    public UILabel ProductNamedDescription
    {
        get
        {
            if (m_ProductNamedDescription) m_ProductNamedDescription.gameObject.SetActive(true);
            return m_ProductNamedDescription;
        }
    }

    public UILabel ProductUnnamedDescription
    {
        get
        {
            if (m_ProductUnnamedDescription) m_ProductUnnamedDescription.gameObject.SetActive(true);
            return m_ProductUnnamedDescription;
        }
    }

    public UILabel ProductUpgradeDescription
    {
        get
        {
            if (m_ProductUpgradeDescription) m_ProductUpgradeDescription.gameObject.SetActive(true);
            return m_ProductUpgradeDescription;
        }
    }

    public UILabel ProductAmount
    {
        get
        {
            if (m_ProductAmount) m_ProductAmount.gameObject.SetActive(true);
            return m_ProductAmount;
        }
    }

    public void SetNames(string namebase)
    {
        // For example, namebase "item3" names the buy root "item3_buyButton" and the optional
        // description button "item3_descButton".
        m_BuyButtonRoot.name = string.Format("{0}_buyButton", namebase);
        if (productLongDescriptionButton != null)
        {
            productLongDescriptionButton.name = string.Format("{0}_descButton", namebase);
        }
    }

    internal void enableUpgradeBars(bool enabled, int lLevel = 0)
    {
        upgradeBackground.SetActive(enabled);
        if (enabled == true)
        {
            // Shows the first lLevel bars and hides the rest: with five bars and lLevel 3, indices
            // 0 to 2 show and 3 to 4 hide. A level of zero or less hides all bars, and one above
            // the array length shows all.
            for (int i = 0; i < upgradeButtons.Length; i++)
            {
                if (i < lLevel)
                {
                    upgradeButtons[i].gameObject.SetActive(true);
                }
                else
                {
                    upgradeButtons[i].gameObject.SetActive(false);
                }
            }
        }
        else
        {
            for (int i = 0; i < upgradeButtons.Length; i++)
            {
                upgradeButtons[i].gameObject.SetActive(false);
            }
        }
    }

    public void enableLongDescriptionButton(bool enabled)
    {
        // Passing false changes nothing, so a button that is already shown stays shown.
        if (enabled)
        {
            productLongDescriptionButton.gameObject.SetActive(true);
            // The handler is bound by method name, so renaming openPrizeMenu breaks this binding
            // without a compile error.
            productLongDescriptionButton.onClick.Add(new EventDelegate(this, "openPrizeMenu"));
        }
    }

    public void openPrizeMenu()
    {
        MoonBug.LogError("[StoreProductItem] MysteryBoxPrizePopup has been removed");
    }

    internal void ShowBuyButton(bool show, string lButtonName = "")
    {
        m_BuyButtonRoot.SetActive(show);
        // A null or empty name keeps the label's current text, but the root is still shown or
        // hidden.
        if (string.IsNullOrEmpty(lButtonName) == false)
        {
            BuyButtonLabel.text = lButtonName;
        }
    }

    internal void ShowDoubleButton(bool show, string lButtonNameA = "", string lButtonNameB = "")
    {
        m_DoubleButtonRoot.SetActive(show);
        // Both captions are written only when A's name is non-empty; B is then written even if it
        // is empty, which clears its label.
        if (string.IsNullOrEmpty(lButtonNameA) == false)
        {
            DoubleButtonALabel.text = lButtonNameA;
            DoubleButtonBLabel.text = lButtonNameB;
        }
    }
}
