using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Edits a cloned preview loadout and copies it into the saved loadout only when the UI is closed.
/// </summary>
public class UIEquipmentManager : MonoBehaviour
{
	[SerializeField]
	private KeyToggledUI _keyToggledUI;

	[SerializeField]
	private UIEquipmentList _equipmentList;

	[SerializeField]
	private PreviewEquipmentController _preview;

	[SerializeField]
	private UIEquipmentDetails _details;
	
	[SerializeField]
	private Image _classIcon;

	[SerializeField]
	private TextMeshProUGUI _className;

	private ILoadout _previewLoadout;


	private void Awake()
	{
		// Cloning means that selections made in the list change only the preview until
		// OnToggledOff runs.
		_previewLoadout = EquipmentManager.Loadout.Clone();
		_previewLoadout.LoadoutChanged += UpdateDisplayOnPreviewChanges;
	}

	private void Start()
	{
		_preview.Set(_previewLoadout);
		InitList();
		SetupListeners();
	}
	
	private void OnEnable()
	{
		// Waits until the end of the frame before refreshing the preview, so other components
		// enabled in the same frame have finished their own setup.
		StartCoroutine(SetPreviewAtEndOfFrame());
	}

	private IEnumerator SetPreviewAtEndOfFrame()
	{
		yield return new WaitForEndOfFrame();

		_preview.Set(_previewLoadout);
		// The details panel shows the saved weapon rather than the preview one when the UI is
		// re-enabled.
		_details.DisplayProfile(EquipmentManager.Loadout.Weapon);
		UpdateLists();
	}
	
	private void OnDestroy()
	{
		TeardownListeners();
	}

	private void UpdatePreviewWhenLoadoutChanges()
	{
		// Sorry for all the confusingly named variables
		// "Loadout" is the saved loadout, "previewLoadout" is the local copy of the loadout we are updating here in the preview
		// Note: This is for pure preview and does not actually equip anything in the loadout from a logical standpoint
		
		_previewLoadout.Set(EquipmentManager.Loadout, true);
	}

	/// <summary>
	/// Updates the display when the player changes between viewing different gun previews
	/// </summary>
	private void UpdateDisplayOnPreviewChanges()
	{
		_classIcon.sprite = SkyVuResources.Instance.Load<Sprite>(_previewLoadout.Weapon.LoadingIconName);
		_className.text = _previewLoadout.Weapon.ClassName;
	}
	
	private void SetupListeners()
	{
		_keyToggledUI.Hidden += OnToggledOff;
		_keyToggledUI.Shown += OnToggledOn;

		// Need to listen to loadout changes to generate the preview
		EquipmentManager.Loadout.LoadoutChanged += UpdatePreviewWhenLoadoutChanges;

		_equipmentList.ItemSelected += ItemSelected;

		// If the inventory is not loaded yet, the lists are filled once the fetch succeeds;
		// PopulateLists then unsubscribes itself.
		if (UserInventoryManager.IsFullyLoaded)
		{
			PopulateLists();
		}
		else
		{
			UserInventoryManager.FetchInventorySucceeded += PopulateLists;
		}
	}
	
	private void TeardownListeners()
	{
		// The null checks allow for the loadout or the list already being gone during shutdown.
		if (EquipmentManager.Loadout != null)
		{
			EquipmentManager.Loadout.LoadoutChanged -= UpdatePreviewWhenLoadoutChanges;
		}

		_keyToggledUI.Hidden -= OnToggledOff;
		_keyToggledUI.Shown -= OnToggledOn;
		UserInventoryManager.FetchInventorySucceeded -= PopulateLists;

		if (_equipmentList != null)
		{
			_equipmentList.ItemSelected -= ItemSelected;
		}

		if (_previewLoadout != null)
		{
			_previewLoadout.LoadoutChanged -= UpdateDisplayOnPreviewChanges;
		}
	}

	private void OnToggledOn(ToggledUI toggledUi)
	{
		_details.DisplayProfile(EquipmentManager.Loadout.Weapon);
		UpdateLists();
	}

	private void OnToggledOff(ToggledUI ui)
	{
		// Sorry for all the confusingly named variables
		// "Loadout" is the saved loadout, "previewLoadout" is the local copy of the loadout we are updating here in the preview
		
		// When you close the equipment UI, copy the changes aggregated in the local preview loadout into the final equipment loadout object
		EquipmentManager.Loadout.Set(_previewLoadout, true);

		// Let the match know what the new changes are so they take effect immediately
		EquipmentManager.UpdatePhotonPlayerLoadoutProperties();

		// Save the new equipment so it is remembered later
		EquipmentManager.Save();
	}

	private void ItemSelected(UIEquipmentItem item)
	{
		// when selecting an item show profile for viewing
		_details.DisplayProfile(item.profile);
	}

	private void InitList()
	{
		_equipmentList.Init(_previewLoadout);
		UpdateLists();
	}

	private void PopulateLists()
	{
		UserInventoryManager.FetchInventorySucceeded -= PopulateLists;
		
		// The Photon loadout properties are refreshed once inventory data is available.
		EquipmentManager.UpdatePhotonPlayerLoadoutProperties();
		UpdateLists();
	}

	public void UpdateLists()
	{
		_equipmentList.UpdateEquipment(EquipmentManager.Loadout);
	}
}
