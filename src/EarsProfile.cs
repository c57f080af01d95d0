/*
 * Ears item profile built from a catalog game item through ProfileWithPrefab.
 */
using PlayFab.ClientModels;

public class EarsProfile : ProfileWithPrefab
{
    public EarsProfile(GameItem gameItem) : base(gameItem)
    {
        
    }
}
