/*
 * Bag item profile built from a catalog game item through ProfileWithPrefab.
 */
using PlayFab.ClientModels;

public class BagProfile : ProfileWithPrefab 
{
    public BagProfile(GameItem gameItem): base(gameItem)
    {
    }
}
