/*
 * Face item profile built from a catalog game item through ProfileWithPrefab.
 */
using PlayFab.ClientModels;

public class FaceProfile : ProfileWithPrefab
{
    public FaceProfile(GameItem gameItem) : base(gameItem)
    {
        
    }
}
