/*
 * Eyes item profile built from a catalog game item through ProfileWithPrefab.
 */
using PlayFab.ClientModels;

public class EyesProfile : ProfileWithPrefab
{
    public EyesProfile(GameItem gameItem) : base(gameItem)
    {
        
    }
}
