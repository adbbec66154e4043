/*
 * Drives an editor for placing a country flag on a character's shirt. Start loads the first valid
 * character and outfit and asynchronously loads every texture in the "flags" bundle, and
 * FlagsDownloaded builds a scrolling grid of buttons sorted by localised country name. Clicking or
 * centring a flag loads the stored layout for the current character, outfit and country into
 * activeData. The text inputs and their sliders then edit rotation, scale and UV offset of the
 * front or back of that layout. Each edit re-applies the Gear item so the change shows, and
 * buttons save the layout as a default or per country, or delete the country override through a
 * yes/no dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using BrivaRo.FFBundleManager;

public class TShirtEditorController : SingletonMonoBehaviour<TShirtEditorController>
{
	/// <summary>
	/// Set to true in Awake; nothing here sets it back.
	/// </summary>
	public static bool		EditorActive = false;
	[Header("Flag Menu")]
	[SerializeField]
	private UIGrid		flagGrid			= null;
	[SerializeField]
	private GameObject	flagPrefab			= null;
	[SerializeField]
	private UIPanel		m_ScrollPanel		= null;
	[SerializeField]
	private UIScrollView	m_ScrollView		= null;
	[SerializeField]
	private UICenterOnChild	m_centerOnChild		= null;
	[Header("UITextEntry")]
	[SerializeField]
	private UIInput		rotationField		= null;
	[SerializeField]
	private UIInput		scale				= null;
	[SerializeField]
	private UIInput		uOffset				= null;
	[SerializeField]
	private UIInput		vOffset				= null;
	[Header("Processing & Data")]
	[SerializeField]
	private TShirtPostProcess	postProcessor		= null;
	[SerializeField]
	private string[]		outfitNames			= null;
	[SerializeField]
	private string[]		validCharacters		= null;
	[Header("Yes/No Dialog")]
	[SerializeField]
	private GameObject		 dialog				= null;
	[SerializeField]
	private UILabel			 title				= null;
	[SerializeField]
	private UILabel			 message			= null;
	/// <summary>
	/// Picks whether the fields read and edit activeData.front or activeData.back; the rotate
	/// button flips it.
	/// </summary>
	private bool			 viewingFront		= true;
	/// <summary>
	/// Progress of the character's half turn from 0 to 1. Starting at 1 means no turn runs until
	/// the rotate button sets it to 0. It grows by deltaTime, so a turn takes about one second.
	/// </summary>
	private float			 _rotateAnimation	= 1.0f;

	private Texture			_currentFlag		= null;
	/// <summary>
	/// Null until the flag bundle has loaded, and SelectFlag returns at once while it is null.
	/// </summary>
	private Texture2D[]		downloadedFlags		= null;
	private int				_currentCharacterIndex		= 0;
	private int				_currentCharacterOutfit		= 0;
	private string			_currentCountry				= null;
	/// <summary>
	/// Country whose layout was last loaded. Comparing it with _currentCountry lets SelectFlag skip
	/// reloading, so reselecting the same flag keeps unsaved edits.
	/// </summary>
	private string			_lastCountry				= string.Empty;

	/// <summary>
	/// Pairs a flag texture with its localised country name so the grid can be sorted by display
	/// name rather than texture name.
	/// </summary>
	class FlagData
	{
		public string	CountryName		;
		public Texture2D	FlagTexture	;
	}

	#region Unity Methods
	public override void Awake()
    {
        base.Awake();

        EditorActive = true;
    }

	/// <summary>
	/// Index 0 of validCharacters and outfitNames is the starting selection, so both arrays must be
	/// non-empty. The flag grid is built later, when the bundle load calls FlagsDownloaded.
	/// </summary>
	void Start()
	{
		SingletonMonoBehaviour<CharacterManager>.Instance.LoadCharacter(validCharacters[0], new KeyValuePair<string, string>("Gear", outfitNames[0]), new KeyValuePair<string, string>("Boots", outfitNames[0]));
		_currentCharacterIndex = 0;
		_currentCharacterOutfit = 0;
		SingletonMonoBehaviour<PlayerController>.Instance.m_HugoAnimationManager.PlayAnimation(AnimationManager.ePLayType.Play, "UI_Idle");
		SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadAllAssetsAsync("flags", typeof(Texture2D), -1, FlagsDownloaded);
		// Scrolling a flag into the centre selects it, just like clicking it.
		m_centerOnChild.onFinished += CenteredOnFlag;
	}

	private void FlagsDownloaded(AssetBundleLoadedArgs obj)
	{
		// Clears any earlier flag buttons before rebuilding, and this happens even when the load
		// failed.
		Generic.DestroyChildren(flagGrid.transform);

		GameObject anCenterObject = null;

		AssetBundleLoadAssetsOperation lAssetLoadRequest = obj.operation as AssetBundleLoadAssetsOperation;
		if(lAssetLoadRequest != null)
		{
			// A missing bundle is treated as an error unless the bundle manager is simulating
			// bundles in the editor; in that case the grid is left empty and not repositioned.
			if(obj.loadedBundle == null && !SingletonMonoBehaviour<AssetBundleManager>.Instance.SimulateAssetBundleInEditor)
			{
				string lError = SingletonMonoBehaviour<AssetBundleManager>.Instance.GetDownloadError(obj.bundleName);
				Debug.LogError(lError);
				return;
			}

			List<FlagData> extendedData = new List<FlagData>();

			downloadedFlags = lAssetLoadRequest.GetAssets<Texture2D>();
			for(int i=0;i<downloadedFlags.Length;++i)
			{
				// The localisation key is "country_" plus the texture name, so a texture named fr
				// is listed under the text for country_fr.
				extendedData.Add(new FlagData{ CountryName = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(string.Format("country_{0}", downloadedFlags[i].name)), FlagTexture	= downloadedFlags[i]});
			}
			var sortedFlags = from sf in extendedData orderby sf.CountryName select sf;
			string anCenterOnCountry = null;
			foreach(FlagData fl in sortedFlags)
			{
				GameObject lFlagDisplay = Instantiate(flagPrefab);
				UITexture tex			= lFlagDisplay.GetComponentInChildren<UITexture>();
				tex.mainTexture			= fl.FlagTexture;
				UIButton button			= lFlagDisplay.transform.GetComponentInChildren<UIButton>();
				// The delegate calls SelectFlag by name with this flag's texture as its one
				// argument, so renaming SelectFlag or changing its parameter breaks every flag
				// button.
				EventDelegate cb		= new EventDelegate(this, "SelectFlag");
				cb.parameters[0]		= new EventDelegate.Parameter(fl.FlagTexture);
				button.onClick.Add(cb);
				Generic.ObjectAttach(lFlagDisplay.transform, flagGrid.transform);

				if(anCenterOnCountry != null && anCenterOnCountry.Equals(fl.FlagTexture.name, System.StringComparison.OrdinalIgnoreCase))
				{
					anCenterObject		= lFlagDisplay;
				}
			}
		}

		// Lays out the newly attached buttons in the grid.
		flagGrid.Reposition();
		// If we have a center object, scroll the display to it right now, first button press transitions in easily.
		if(anCenterObject != null)
		{
			UIUtil.CenterOnChildInstant(m_ScrollPanel, m_ScrollView, anCenterObject.transform);
		}
	}

	/// <summary>
	/// Selects the texture shown by the centred button; if nothing is centred or it has no
	/// UITexture, the selection is left as it was.
	/// </summary>
	void CenteredOnFlag()
	{
		if(m_centerOnChild.centeredObject != null)
		{
			UITexture flag = m_centerOnChild.centeredObject.GetComponentInChildren<UITexture>();
			if(flag != null)
			{
				SelectFlag(flag.mainTexture);
			}
		}
	}

	/// <summary>
	/// Loads the layout of the current character, outfit and country and shows its values.
	/// </summary>
	void LoadActiveData()
	{
		// The layout is looked up by character asset name, outfit and country, so a change to any
		// of the three needs this reload.
		activeData = new TShirtData(SingletonMonoBehaviour<TShirtDataManager>.Instance.GetData(SingletonMonoBehaviour<CharacterManager>.Instance.GetCharacterAssetName(validCharacters[_currentCharacterIndex]), outfitNames[_currentCharacterOutfit], _currentCountry));
		AssignValuesToUI();
	}

	void SelectFlag(Texture flagTexture)
	{
		if(downloadedFlags == null)
		{
			return;
		}
		
		// A null texture falls back to the first texture in bundle load order, not the first in
		// the sorted grid, and needs at least one flag to have loaded.
		if(flagTexture == null)
			flagTexture = downloadedFlags[0];

		_currentFlag = flagTexture;
		_currentCountry = flagTexture.name;

		// Layout data is reloaded only on the first selection or a country change.
		// ButtonEvent_ClearOverride nulls activeData to force a reload of the same country.
		if(activeData == null || !_lastCountry.Equals(_currentCountry))
		{
			LoadActiveData();
		}
		_lastCountry = _currentCountry;

		// UIButton.current is set only during a click, so only a click recentres the grid. When
		// the centring finishes, CenteredOnFlag selects the same texture again, and because the
		// country is unchanged no reload happens.
		if(UIButton.current != null)
		{
			m_centerOnChild.CenterOn(UIButton.current.transform);
		}
		// Hands the chosen flag to the FlagSelection screen, and re-applying Gear redraws the
		// shirt with it.
		UISingletonScreen<FlagSelection>.Instance.m_CurrentFlagTexture = _currentFlag;
		SingletonMonoBehaviour<CharacterManager>.Instance.ChangeItem("Gear", outfitNames[_currentCharacterOutfit], true);
	}

	void SetupRenderToTexture(Texture flagTexture, string path, string outputFile)
	{
    }
	#endregion

	#region Set Value
	/// <summary>
	/// Copies the rotation, scale and offsets of the side picked by viewingFront into the text
	/// fields, then refreshes the shirt.
	/// </summary>
	private void AssignValuesToUI()
	{
		if(activeData == null)
		{
			return;
		}

		TShirtData.Layout layout;
		if(viewingFront)
		{
			layout = activeData.front;
		} else
		{
			layout = activeData.back;
		}

		rotationField.value = layout.rotation.ToString()	;
		scale.value			= layout.textureScale.ToString();
		uOffset.value		= layout.uvoffset.x.ToString()	;
		vOffset.value		= layout.uvoffset.y.ToString()	;
		SingletonMonoBehaviour<CharacterManager>.Instance.ChangeItem("Gear", outfitNames[_currentCharacterOutfit], true);
	}
	#endregion Set Value

	#region Update Data
	/// <summary>
	/// Every 7 seconds the character plays a twitch animation and then queues a return to UI_Idle.
	/// </summary>
	private const float kIdleTimer	= 7.0f;
	private float timer			= 0.0f;

	void Update()
	{
		timer += Time.deltaTime;
		if(timer >= kIdleTimer)
		{
			SingletonMonoBehaviour<PlayerController>.Instance.m_HugoAnimationManager.PlayAnimation(AnimationManager.ePLayType.CrossFade, "UI_IdleTwitch02");
			SingletonMonoBehaviour<PlayerController>.Instance.m_HugoAnimationManager.PlayAnimation(AnimationManager.ePLayType.CrossFadeQueue, "UI_Idle");
			// Subtracting instead of zeroing keeps the overshoot: a twitch fired at 7.2s makes the
			// next one due at 14.0s of total time.
			timer -= kIdleTimer;
		}

		// The angle is computed before progress is advanced, so the last frame can stop just short
		// of the target, for example at 0.98 of the way.
		if(_rotateAnimation < 1.0f)
		{
			float lAngle = Mathf.LerpAngle(_rotateStart, _rotateTarget, _rotateAnimation);
			SingletonMonoBehaviour<PlayerController>.Instance.SetInitialPositionAndRotation(Vector3.zero, Quaternion.Euler(0, lAngle, 0));
			_rotateAnimation += Time.deltaTime;
		}
	}
	
	/// <summary>
	/// Layout being edited. It is null until a flag is selected and again right after an override
	/// is cleared, and every edit handler returns early while it is null.
	/// </summary>
	public TShirtData activeData;
	
	float	_rotateStart;
	float	_rotateTarget;
	/// <summary>
	/// A press during a running turn starts from the old target instead of the current angle, so
	/// two quick presses add up to a full 360 degrees. Otherwise the turn starts from the character
	/// root's current yaw. Flipping viewingFront makes the fields show the other side's layout.
	/// </summary>
	public void	ButtonEvent_RotateCharacter()
	{
		if(_rotateAnimation < 1.0f)
		{
			_rotateStart		= _rotateTarget;
		} else
		{
			_rotateStart		= SingletonMonoBehaviour<PlayerController>.Instance.m_HugoTransformRoot.rotation.eulerAngles.y;
		}
		_rotateAnimation = 0;
		_rotateTarget		= _rotateStart +180;
		viewingFront = !viewingFront;

		AssignValuesToUI();
	}

	public void ButtonEvent_SwitchCharacter()
	{
		// Cycles through validCharacters and wraps to 0 after the last one. Gear, Boots and Head
		// are then applied to the newly loaded character.
		_currentCharacterIndex			= ((_currentCharacterIndex+1) % validCharacters.Length);
		SingletonMonoBehaviour<CharacterManager>.Instance.LoadCharacter(validCharacters[_currentCharacterIndex]);
		SingletonMonoBehaviour<PlayerController>.Instance.m_HugoAnimationManager.PlayAnimation(AnimationManager.ePLayType.Play, "UI_Idle");
		SingletonMonoBehaviour<CharacterManager>.Instance.ChangeItem("Gear", outfitNames[_currentCharacterOutfit], true);
		SingletonMonoBehaviour<CharacterManager>.Instance.ChangeItem("Boots", outfitNames[_currentCharacterOutfit], true);
		SingletonMonoBehaviour<CharacterManager>.Instance.ChangeItem("Head", "head1", true);
		// The layout depends on the character, so it is reloaded, but only once a flag has been
		// selected.
		if(activeData != null)
		{
			LoadActiveData();
		}
	}
	
	public void ButtonEvent_SwitchOutfit()
	{
		// Cycles outfits the same way, wrapping after the last name, then reloads the layout
		// because it is keyed by outfit.
		_currentCharacterOutfit			= ((_currentCharacterOutfit+1) % outfitNames.Length);
		SingletonMonoBehaviour<CharacterManager>.Instance.ChangeItem("Gear", outfitNames[_currentCharacterOutfit], true);
		SingletonMonoBehaviour<CharacterManager>.Instance.ChangeItem("Boots", outfitNames[_currentCharacterOutfit], true);
		SingletonMonoBehaviour<CharacterManager>.Instance.ChangeItem("Head", "head1", true);
		if(activeData != null)
		{
			LoadActiveData();
		}
    }

	public void ButtonEvent_SaveAsDefault()
	{
		// Stores the layout under the country key "default"; ButtonEvent_SaveAs uses the current
		// country instead.
		SingletonMonoBehaviour<TShirtDataManager>.Instance.SaveAs(SingletonMonoBehaviour<CharacterManager>.Instance.GetCharacterAssetName(validCharacters[_currentCharacterIndex]), outfitNames[_currentCharacterOutfit], "default", activeData);
	}

	public void ButtonEvent_SaveAs()
	{
		SingletonMonoBehaviour<TShirtDataManager>.Instance.SaveAs(SingletonMonoBehaviour<CharacterManager>.Instance.GetCharacterAssetName(validCharacters[_currentCharacterIndex]), outfitNames[_currentCharacterOutfit], _currentCountry, activeData);
	}

	public void ButtonEvent_ClearOverride()
	{
		// The removal runs only if Yes is pressed. Afterwards activeData is nulled so SelectFlag
		// reloads whatever layout is stored for the same flag.
		DisplayYesNoMessage("Are you sure?", "Are you sure you want to delete the overide settings for " + _currentCountry, delegate
		                               {
			SingletonMonoBehaviour<TShirtDataManager>.Instance.Remove(SingletonMonoBehaviour<CharacterManager>.Instance.GetCharacterAssetName(validCharacters[_currentCharacterIndex]), outfitNames[_currentCharacterOutfit], _currentCountry, activeData);
			activeData = null;
			SelectFlag(_currentFlag);
		});
	}
	
	/// <summary>
	/// Serves both the text field and the slider beside it. UIInput.current is set when text
	/// changed, and otherwise UIProgressBar.current marks a slider move. Each one updates the
	/// other, found through their shared parent.
	/// </summary>
	public void InputEvent_RotationChanged()
	{
		if(activeData == null)
		{
			return;
		}
		// Cancel select flag as we don't want the value to revert from the default.
		this.CancelInvokeFF("SelectFlag");

		UIInput currentTextEntry = UIInput.current;
		float currentValue = 0.0f;
		if(currentTextEntry == null)
		{
			if(UIProgressBar.current == null)
			{
				return;
			}
			// Slider 0..1 maps to 0..360 degrees, so 0.25 gives 90.
			currentValue = UIProgressBar.current.value * 360.0f;
			UIInput input = UIProgressBar.current.transform.parent.GetComponentInChildren<UIInput>();
			input.value = currentValue.ToString();
		} else
		{
			// Text that fails to parse counts as 0. The loops wrap the value into 0..360: 450
			// becomes 90 and -30 becomes 330, while 360 stays 360 and puts the slider at 1.
			float.TryParse(currentTextEntry.value, out currentValue);
			while(currentValue > 360.0f)
			{
				currentValue -= 360.0f;
			}
			while(currentValue < 0.0f)
			{
				currentValue += 360.0f;
			}
			UISlider slider = UIInput.current.transform.parent.GetComponentInChildren<UISlider>();
			slider.value = currentValue/360.0f;
		}

		if(viewingFront)
		{
			activeData.front.rotation = currentValue;
		} else
		{
			activeData.back.rotation = currentValue;	
		}
		SingletonMonoBehaviour<CharacterManager>.Instance.ChangeItem("Gear", outfitNames[_currentCharacterOutfit], true);
	}
	
	public void InputEvent_ScaleChanged()
	{
		if(activeData == null)
		{
			return;
		}
		// Cancel select flag as we don't want the value to revert from the default.
		this.CancelInvokeFF("SelectFlag");
		
		UIInput currentTextEntry = UIInput.current;
		float currentValue = 0.0f;
		if(currentTextEntry == null)
		{
			if(UIProgressBar.current == null)
			{
				return;
			}
			// Slider 0..1 maps to scale 0..20, so 0.5 gives 10.
			currentValue = UIProgressBar.current.value * 20.0f;
			UIInput input = UIProgressBar.current.transform.parent.GetComponentInChildren<UIInput>();
			input.value = currentValue.ToString();
		} else
		{
			float.TryParse(currentTextEntry.value, out currentValue);
			// Typed scale is clamped to 0..20. The same value then goes to both axes, so the flag
			// always scales uniformly.
			currentValue = Mathf.Clamp(currentValue, 0, 20);
			
			UISlider slider = UIInput.current.transform.parent.GetComponentInChildren<UISlider>();
			slider.value = currentValue/20.0f;
		}
		
		if(viewingFront)
		{
			activeData.front.textureScale.x = currentValue;
			activeData.front.textureScale.y = currentValue;
		} else
		{
			activeData.back.textureScale.x = currentValue;
			activeData.back.textureScale.y = currentValue;
		}
		SingletonMonoBehaviour<CharacterManager>.Instance.ChangeItem("Gear", outfitNames[_currentCharacterOutfit], true);
	}
	
	public void InputEvent_UChanged()
	{
		if(activeData == null)
		{
			return;
		}
		if(viewingFront)
		{
			// Passes the viewed side's U offset by ref, so the shared handler writes straight into
			// activeData.
			InputEvent_UVChanged(ref activeData.front.uvoffset.x);
		} else
		{
			InputEvent_UVChanged(ref activeData.back.uvoffset.x);		
		}
	}
	
	public void InputEvent_VChanged()
	{
		if(activeData == null)
		{
			return;
		}
		if(viewingFront)
		{
			InputEvent_UVChanged(ref activeData.front.uvoffset.y);
		} else
		{
			InputEvent_UVChanged(ref activeData.back.uvoffset.y);		
		}		
	}
	
	/// <summary>
	/// Shared by the U and V handlers, which have already checked activeData; the field to change
	/// arrives by ref.
	/// </summary>
	private void InputEvent_UVChanged(ref float valueToChange)
	{		
		// Cancel select flag as we don't want the value to revert from the default.
		this.CancelInvokeFF("SelectFlag");

		UIInput currentTextEntry	= UIInput.current;
		float currentValue			= 0.0f;
		if(currentTextEntry== null)
		{
			if(UIProgressBar.current == null)
			{
				return;
			}
			// Slider 0..1 maps to offset -1..1, so 0.75 gives 0.5.
			currentValue = (UIProgressBar.current.value - 0.5f) * 2.0f;
			UIInput input				= UIProgressBar.current.transform.parent.GetComponentInChildren<UIInput>();
			input.value					= currentValue.ToString();
		} else
		{
			float.TryParse(currentTextEntry.value, out currentValue);
			// Typed offsets are clamped to -1..1 and mapped back to the slider by v/2+0.5, so -1
			// gives 0 and 1 gives 1.
			currentValue = Mathf.Clamp(currentValue, -1, 1);
			
			UISlider slider = UIInput.current.transform.parent.GetComponentInChildren<UISlider>();
			slider.value = (currentValue/2.0f) + 0.5f;
		}
		
		valueToChange = currentValue;
		SingletonMonoBehaviour<CharacterManager>.Instance.ChangeItem("Gear", outfitNames[_currentCharacterOutfit], true);
	}
	#endregion

	#region Yes/No/Cancel Display
	System.Action m_TickCallback;
	System.Action m_CancelCallback;

	/// <summary>
	/// Shows the dialog and remembers the callbacks. A second call before an answer replaces them,
	/// so only the latest dialog's actions run.
	/// </summary>
	public void DisplayYesNoMessage(string lTitle, string lMessage, System.Action lYesCallback, System.Action lNoCallback = null, string lIcon = null, bool lError = false)
	{
		dialog.SetActive(true);
		title.text = lTitle;
		message.text = lMessage;

		m_TickCallback = lYesCallback;
		m_CancelCallback = lNoCallback;
	}
	
	public void ButtonEvent_YesPressed()
	{
		// The dialog is hidden before the Yes callback runs; with a null callback the button just
		// closes it.
		dialog.SetActive(false);
		if(m_TickCallback != null)
			m_TickCallback();
	}

	public void ButtonEvent_NoPressed()
	{
		// Same as Yes: hide first, then run the No callback if one was given.
		dialog.SetActive(false);
		if(m_CancelCallback != null)
			m_CancelCallback();
	}
	#endregion Yes/No Display
}
