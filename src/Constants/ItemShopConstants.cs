namespace Constants
{
    /// <summary>
    /// The item shops of the game, by PlayFab store id.
    /// </summary>
    public static class ItemShopConstants
    {
        public static readonly string[] ShopIds = { "MainShop" };
    }
}
