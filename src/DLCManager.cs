using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Manages DLC Installations
/// </summary>
public static class DLCManager
{
	public static bool IsInitialized { get; private set; }

	public static void Init()
	{
		UserInventoryManager.FetchInventorySucceeded -= OnInitialInventoryFetched;
		UserInventoryManager.FetchInventorySucceeded += OnInitialInventoryFetched;
	}

	/// <summary>
	/// Validates that the user is allowed access to the given DLC bundle
	/// </summary>
	/// <param name="bundleGameItemId">
	/// The PlayFab GameItem ID representing the bundle
	/// </param>
	public static void ValidateDLCInstall(string bundleGameItemId)
	{
		ValidateDLCInstall(new List<string> { bundleGameItemId });
	}

	/// <summary>
	/// Validates that the user is allowed access to the given DLC bundles
	/// </summary>
	/// <param name="bundleGameItemId">
	/// A list of PlayFab GameItem IDs representing which DLC bundles to validate
	/// </param>
	public static void ValidateDLCInstall(List<string> bundleGameItemId)
	{
		// The handlers unsubscribe themselves once the validation result or a failure comes back.
		CloudCodeManager.RunCloudScriptSucceeded += RunCloudScriptSucceeded;
		CloudCodeManager.RunCloudScriptFailed += RunCloudScriptFailed;
		CloudCodeManager.RunCloudScript(Enums.CloudCodeFunctionNames.PerformDLCValidation, new { steamId = SteamAbstractionLayer.GetSteamId(), bundleGameItemIds = bundleGameItemId.ToArray() });
	}

	private static void OnInitialInventoryFetched()
	{
		UserInventoryManager.FetchInventorySucceeded -= OnInitialInventoryFetched;

		// Only Steam logins get DLC validation; every other login method counts as initialized at
		// once.
		if (LoginManager.LastLoginMethod != LoginMethod.Steam)
		{
			IsInitialized = true;
			return;
		}

		var missingDLC = new List<string>();
		// Only bundles missing from the inventory are sent for validation.
		foreach (string bundleId in Constants.PlayFabConstants.DLCBUNDLES)
		{
			if (!UserInventoryManager.HasGameItem(bundleId))
			{
				missingDLC.Add(bundleId);
			}
		}

		if (missingDLC.Count > 0)
		{
			ValidateDLCInstall(missingDLC);
		}
		else
		{
			IsInitialized = true;
		}
	}

	private static void RunCloudScriptSucceeded(Enums.CloudCodeFunctionNames functionName, string results)
	{
		// Other cloud functions raise the same event, so only the DLC validation result is
		// handled.
		if (functionName == Enums.CloudCodeFunctionNames.PerformDLCValidation)
		{
			CloudCodeManager.RunCloudScriptSucceeded -= RunCloudScriptSucceeded;
			CloudCodeManager.RunCloudScriptFailed -= RunCloudScriptFailed;
			var results_obj = JsonReader.Deserialize<PerformDLCValidationResults>(results);
			// The inventory is fetched again only when something was granted. In every other case,
			// including failure, initialization still completes.
			if (results_obj.success && results_obj.grantedBundleIds.Length > 0)
			{
				UserInventoryManager.FetchInventorySucceeded -= OnInventoryFetched;
				UserInventoryManager.FetchInventorySucceeded += OnInventoryFetched;
				UserInventoryManager.FetchUserInventory();
			}
			else
			{
				IsInitialized = true;
			}
		}
	}

	private static void RunCloudScriptFailed(string error)
	{
		CloudCodeManager.RunCloudScriptSucceeded -= RunCloudScriptSucceeded;
		CloudCodeManager.RunCloudScriptFailed -= RunCloudScriptFailed;
		Debug.LogError("[DLCManager] ERROR - Failed to perform DLC check: " + error);
		// A failed check still marks the manager initialized, so nothing waits on it forever.
		IsInitialized = true;
	}

	private static void OnInventoryFetched()
	{
		UserInventoryManager.FetchInventorySucceeded -= OnInventoryFetched;
		IsInitialized = true;
	}
}
