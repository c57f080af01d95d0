using System;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// Sends store receipts of real-money purchases to PlayFab, which checks them with the store and
/// grants the bought items; the outcome goes to the callbacks.
/// </summary>
public static class PlayFabIAPValidator
{
    /// <summary>
    /// A Google Play purchase: its purchase JSON and the store's signature of it.
    /// </summary>
    public static void ValidateGPPurchase(string currencyCode, int priceInCents, string purchaseJson, string signature, Action onSuccess, Action onFailure)
    {
        ValidateGooglePlayPurchaseRequest request = new ValidateGooglePlayPurchaseRequest();
        request.CurrencyCode = currencyCode;
        request.PurchasePrice = (uint)priceInCents;
        request.ReceiptJson = purchaseJson;
        request.Signature = signature;

        PlayFabClientAPI.ValidateGooglePlayPurchase(request,
            result => onSuccess(),
            error => HandleValidationFailed(error, onFailure));
    }

    /// <summary>
    /// An App Store purchase: the base64 receipt.
    /// </summary>
    public static void ValidateIOSPurchase(string currencyCode, int priceInCents, string receipt, Action onSuccess, Action onFailure)
    {
        ValidateIOSReceiptRequest request = new ValidateIOSReceiptRequest();
        request.CurrencyCode = currencyCode;
        request.PurchasePrice = priceInCents;
        request.ReceiptData = receipt;

        PlayFabClientAPI.ValidateIOSReceipt(request,
            result => onSuccess(),
            error => HandleValidationFailed(error, onFailure));
    }

    private static void HandleValidationFailed(PlayFabError error, Action onFailure)
    {
        Utils.PlayFabLogger.LogPlayFabError(error);
        onFailure();
    }
}
