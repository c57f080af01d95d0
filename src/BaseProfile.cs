/*
 * Abstract item profile that turns a catalog GameItem into display, cost and unlock fields.
 * Construction runs in a fixed order: parse the item type, copy title and description, let the
 * subclass parse its CustomData into _attributes through GetAttributes, then let SetAttributes
 * copy those attributes into properties. Cost reads and writes go straight to the GameItem's own
 * dictionary.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayFab.ClientModels;

public abstract class BaseProfile
{
	protected BaseProfileData _attributes;

	public GameItem gameItem { get; private set; }
	public Constants.ItemType ProfileType { get; private set; }
	public Rarity Rarity { get; private set; }
	public Color RarityColor { get; set; }

	public abstract BaseProfile Clone();
	protected abstract void GetAttributes();
	/// <summary>
	/// Order matters: SetAttributes reads _attributes, so GetAttributes must fill it first. Both
	/// are virtual, so subclass overrides run before the subclass constructor body.
	/// </summary>
	public BaseProfile(GameItem gameItem)
	{
		this.gameItem = gameItem;
		ProfileType = Enum<Constants.ItemType>.Parse(gameItem.ItemType);
		LoadFromGameItem();
		GetAttributes();
		SetAttributes();
	}

	/// <summary>
	/// Copy path used by Clone: reuses the other profile's _attributes instead of parsing
	/// CustomData again, then recomputes the derived properties from them. RarityColor is not
	/// carried over.
	/// </summary>
	public BaseProfile(BaseProfile otherProfile)
	{
		gameItem = otherProfile.gameItem;
		ProfileType = otherProfile.ProfileType;
		_attributes = otherProfile._attributes;
		LoadFromGameItem();
		SetAttributes();
	}

	public int ReleaseVersion { get; protected set; }

	public string GameItemId
	{
		get
		{
			return gameItem.GameItemId;
		}
	}

	public string Name { get; set; }
	public string Description { get; set; }
	public int LevelRequirement { get; set; }
	public Dictionary<Enums.CurrencyType, uint> Cost { 
		get { return gameItem.Cost; } 
	}
	public bool IsForSale { get; set; }
	public string IconName {get; set;}
	public Sprite Icon
	{
		get
		{
			return SkyVuResources.Instance.Load<Sprite>(IconName);
		}
	}
	public Sprite TypeIcon
	{
		get
		{
			return SkyVuResources.Instance.Load<Sprite>(
				string.Format("ItemTypeIcons/{0}", ProfileType)
			);
		}
	}
	public bool HasCost
	{
		get
		{
			// True when some currency other than None (0) has an amount above 0.
			return
				Cost != null &&
				Cost.Any((c) => (int)c.Key > 0 && c.Value > 0);
		}
	}
	public int SortOrder { get; set; }

	public bool IsOwned {
		get {
			return UserInventoryManager.HasGameItem(GameItemId);
		}
	}

	/// <summary>
	/// Key order follows the dictionary's enumeration. An empty Cost makes First throw, and
	/// FirstCostAmount throws with it.
	/// </summary>
	public Enums.CurrencyType FirstCostType
	{
		get
		{
			return Cost.Keys.First();
		}
	}

	public int FirstCostAmount
	{
		get
		{
			return (int)Cost[FirstCostType];
		}
	}

	/// <summary>
	/// Hacky solution to update the PlayFab cost of an item 
	/// </summary>
	/// <param name="type"></param>
	/// <param name="amount"></param>
	public void OverrideCost(Enums.CurrencyType type, int amount)
	{
		// Replaces the whole cost dictionary, so every other currency is dropped. The amount is
		// cast to uint, so a negative value wraps.
		gameItem.Cost = new Dictionary<Enums.CurrencyType, uint>{
			{type, (uint)amount}
		};
	}
	public void OverrideCost(Dictionary<string, uint> newCosts)
	{
		// Clears the existing dictionary in place, so anyone holding Cost sees the new entries.
		gameItem.Cost.Clear();

		foreach (var kvp in newCosts) {
			gameItem.Cost.Add(Enum<Enums.CurrencyType>.Parse(kvp.Key), kvp.Value);
		}
	}

	/// <summary>
	/// Loads the profile with some of the generic GameItem information.
	/// </summary>
	protected virtual void LoadFromGameItem()
	{
		if (!string.IsNullOrEmpty(gameItem.Title))
		{
			Name = gameItem.Title;
		}
		if (!string.IsNullOrEmpty(gameItem.Description))
		{
			Description = gameItem.Description;
		}
	}

	protected virtual void SetAttributes()
	{
		ReleaseVersion = _attributes.ReleaseVersion;

		if (!string.IsNullOrEmpty(_attributes.IconName))
		{
			IconName = _attributes.IconName;
		}

		LevelRequirement = _attributes.LevelRequirement;
		SortOrder = _attributes.SortOrder;
		// A null rarity string falls back to Common.
		Rarity = Enum<Rarity>.Parse(_attributes.Rarity ?? Rarity.Common.ToString());
		// A negative requirement marks the item not for sale: -1 gives false, while 0 or 5 gives
		// true.
		IsForSale = LevelRequirement >= 0;
	}
}
