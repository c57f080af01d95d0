/// <summary>
/// A product sold for real money through the mobile stores; its game item id is the store's
/// product id.
/// </summary>
public class IAPProfile : BaseProfile
{
    public IAPProfile(GameItem gameItem) : base(gameItem)
    {
    }

    public IAPProfile(IAPProfile profile) : base(profile)
    {
    }

    public override BaseProfile Clone()
    {
        return new IAPProfile(this);
    }

    protected override void GetAttributes()
    {
        _attributes = IAPProfileData.FromJson(gameItem.CustomData);
    }
}
