/*
 * Keeps an in-memory copy of the user's inventory, fetched through a network inventory proxy and
 * indexed two ways: by instance id and by game item id. Init must run first; it resets state and
 * subscribes to the events that trigger a refetch: game items populated, a game item purchase,
 * selected cloud script runs and successful consumes. Each successful fetch rebuilds both indexes
 * from scratch and then notifies listeners, while failed fetches are retried a bounded number of
 * times. The query methods read only these indexes and never hit the network.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Enums;

public static class UserInventoryManager
{
	private static readonly int NUMBER_OF_RETRYS = 3;
	public static bool IsFullyLoaded { get; private set; }

	private static event Action _fetchInventorySucceeded;
	public static event Action FetchInventorySucceeded
	{
		add { _fetchInventorySucceeded += value; }
		remove { _fetchInventorySucceeded -= value; }
	}
	private static void RaiseFetchInventorySucceeded()
	{
		if (_fetchInventorySucceeded != null)
			_fetchInventorySucceeded();
	}

	private static event Action _fetchInventoryFailed;
	public static event Action FetchInventoryFailed
	{
		add { _fetchInventoryFailed += value; }
		remove { _fetchInventoryFailed -= value; }
	}
	private static void RaiseFetchInventoryFailed()
	{
		if (_fetchInventoryFailed != null)
			_fetchInventoryFailed();
	}

	private static event Action<string> _consumeItemFailed;
	public static event Action<string> ConsumeItemFailed
	{
		add { _consumeItemFailed += value; }
		remove { _consumeItemFailed -= value; }
	}

	/// <summary>
	/// Both indexes stay null until Init runs, which is why HasGameItem and HasInventoryItem check
	/// for null.
	/// </summary>
	private static Dictionary<string, InventoryItem> _itemsByInstanceId;
	private static Dictionary<string, List<InventoryItem>> _itemsByGameItemId;
	/// <summary>
	/// Only cloud script functions listed here cause a refetch when they succeed.
	/// </summary>
	private static readonly List<CloudCodeFunctionNames> _functionsToFetch = new List<CloudCodeFunctionNames>
	{
		CloudCodeFunctionNames.MatchEndReport
	};

	/// <summary>
	/// Counts consecutive fetch failures and is reset to zero on any success.
	/// </summary>
	private static int _fetchAttempts;

	private static INetworkInventoryProxy _inventoryProxy = PlayFabInventoryProxy.Instance;

	public static void Init()
	{
		IsFullyLoaded = false;
		_fetchAttempts = 0;

		_itemsByInstanceId = new Dictionary<string, InventoryItem>();
		_itemsByGameItemId = new Dictionary<string, List<InventoryItem>>();

		// Each handler is removed before it is added, so calling Init more than once leaves
		// exactly one subscription per event rather than duplicates.
		ProfileManager.Instance.GameItemsPopulated -= FetchUserInventory;
		PurchasingManager.PurchaseGameItemSucceeded -= PurchaseSuccessful;
		CloudCodeManager.RunCloudScriptSucceeded -= HandleRunCloudScriptSucceeded;
		_inventoryProxy.FetchInventorySucceeded -= HandleFetchInventorySucceeded;
		_inventoryProxy.FetchInventoryFailed -= HandleFetchInventoryFailed;
		_inventoryProxy.ConsumeItemSucceeded -= FetchUserInventory;
		_inventoryProxy.ConsumeItemFailed -= HandleConsumeItemFailed;

		ProfileManager.Instance.GameItemsPopulated += FetchUserInventory;
		PurchasingManager.PurchaseGameItemSucceeded += PurchaseSuccessful;
		CloudCodeManager.RunCloudScriptSucceeded += HandleRunCloudScriptSucceeded;
		_inventoryProxy.FetchInventorySucceeded += HandleFetchInventorySucceeded;
		_inventoryProxy.FetchInventoryFailed += HandleFetchInventoryFailed;
		_inventoryProxy.ConsumeItemSucceeded += FetchUserInventory;
		_inventoryProxy.ConsumeItemFailed += HandleConsumeItemFailed;
	}

	private static void HandleConsumeItemFailed(string error)
	{
		if (_consumeItemFailed != null)
		{
			_consumeItemFailed(error);
		}
	}

	private static void PurchaseSuccessful(string itemId, CurrencyType currency)
	{
		FetchUserInventory();
	}

	private static void FetchUserInventory(List<GameItem> gameItems)
	{
		FetchUserInventory();
	}

	public static void FetchUserInventory()
	{
		_inventoryProxy.FetchInventory();
	}

	private static void HandleFetchInventorySucceeded(List<InventoryItem> inventoryItems)
	{
		// The counter is reset so that the next failure starts a fresh round of retries.
		_fetchAttempts = 0;

		// Clearing both maps first makes each fetch replace the whole inventory, so items missing
		// from the response disappear.
		_itemsByGameItemId.Clear();
		_itemsByInstanceId.Clear();

		foreach (var item in inventoryItems)
		{
			AddToItemsByGameItemId(item);
			AddToItemsByInstanceId(item);
		}

		// Listeners are raised before IsFullyLoaded is set, so on the first load they still see it
		// as false.
		RaiseFetchInventorySucceeded();

		IsFullyLoaded = true;
	}

	private static void AddToItemsByGameItemId(InventoryItem item)
	{
		if (!_itemsByGameItemId.ContainsKey(item.GameItemId))
		{
			_itemsByGameItemId.Add(item.GameItemId, new List<InventoryItem>());
		}
		// Several instances of one game item accumulate in the same list.
		_itemsByGameItemId[item.GameItemId].Add(item);
	}

	private static void AddToItemsByInstanceId(InventoryItem item)
	{
		if (!_itemsByInstanceId.ContainsKey(item.ItemInstanceId))
		{
			_itemsByInstanceId.Add(item.ItemInstanceId, item);
		}
		else
		{
			// If an instance id repeats, the later item wins here, but both remain in the game
			// item list.
			_itemsByInstanceId[item.ItemInstanceId] = item;
		}
	}

	private static void HandleFetchInventoryFailed(string error)
	{
		// With the limit of 3, the first and second failures each trigger a refetch, and the third
		// resets the counter and stops. The failed event is raised on every failure, including
		// those that retry.
		_fetchAttempts++;
		if (_fetchAttempts >= NUMBER_OF_RETRYS)
		{
			_fetchAttempts = 0;
		}
		else
		{
			FetchUserInventory();
		}

		if (_fetchInventoryFailed != null)
		{
			_fetchInventoryFailed();
		}
	}

	private static void HandleRunCloudScriptSucceeded(CloudCodeFunctionNames functionName, string result)
	{
		if (_functionsToFetch.Contains(functionName))
		{
			FetchUserInventory();
		}
	}

	/// <summary>
	/// Returns one list per distinct game item id.
	/// </summary>
	public static List<List<InventoryItem>> Inventory
	{
		get { return _itemsByGameItemId.Values.ToList(); }
	}

	public static bool HasGameItem(BaseProfile profile)
	{
		return HasGameItem(profile.GameItemId);
	}

	public static bool HasGameItem(string gameItemId)
	{
		return _itemsByGameItemId != null && !string.IsNullOrEmpty(gameItemId) && _itemsByGameItemId.ContainsKey(gameItemId);
	}

	public static bool HasInventoryItem(string itemInstanceId)
	{
		return _itemsByInstanceId != null && !string.IsNullOrEmpty(itemInstanceId) && _itemsByInstanceId.ContainsKey(itemInstanceId);
	}

	public static IList<InventoryItem> GetAllInstancesOfGameItem(string gameItemId)
	{
		return HasGameItem(gameItemId)
			? new List<InventoryItem>(_itemsByGameItemId[gameItemId])
			: new List<InventoryItem>();
	}

	public static InventoryItem GetFirstOrDefaultItemByGameItemId(string gameItemId)
	{
		return GetAllInstancesOfGameItem(gameItemId).FirstOrDefault();
	}

	public static InventoryItem GetItemByInstanceId(string instanceId)
	{
		if (_itemsByInstanceId.ContainsKey(instanceId))
		{
			// Hands back a new InventoryItem built from the stored one rather than the stored
			// instance itself.
			return new InventoryItem(_itemsByInstanceId[instanceId]);
		}

		return null;
	}

	public static string GetFirstInventoryItemInstanceId(string gameItemId)
	{
		return HasGameItem(gameItemId)
			? GetAllInstancesOfGameItem(gameItemId)[0].ItemInstanceId
			: string.Empty;
	}

	public static Dictionary<string, string> GetFirstInventoryItemData(string gameItemId)
	{
		// An empty dictionary stands in for a game item the user does not own.
		return HasGameItem(gameItemId) ? GetAllInstancesOfGameItem(gameItemId)[0].Data : new Dictionary<string, string>();
	}

	public static Dictionary<string, string> GetInventoryItemDataByInstanceId(string instanceId)
	{
		if (_itemsByInstanceId.ContainsKey(instanceId))
		{
			return _itemsByInstanceId[instanceId].Data;
		}

		return new Dictionary<string, string>();
	}

	public static int AmountOfConsumable(string gameItemId)
	{
		if (HasGameItem(gameItemId))
		{
			var items = GetAllInstancesOfGameItem(gameItemId);
			// Sum skips null counts, so items with 2, null and 3 remaining uses total 5.
			var totalUses = items.Select(item => item.RemainingUses);
			return totalUses.Sum().Value;
		}
		return 0;
	}

	public static void UseConsumable(string gameItemId)
	{
		if (AmountOfConsumable(gameItemId) > 0)
		{
			// Spends one use from the first instance that still has uses left. A successful
			// consume triggers a refetch through the ConsumeItemSucceeded subscription.
			_inventoryProxy.ConsumeItem(GetAllInstancesOfGameItem(gameItemId).FirstOrDefault(x=>x.RemainingUses > 0).ItemInstanceId, 1);
		}
	}
}
