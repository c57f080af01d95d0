/// <summary>
/// A pickup placed in the match maps: when it first appears and how long it takes to come back
/// once taken.
/// </summary>
public abstract class PickupProfile : BaseProfile
{
    public float InitialSpawnTimer { get; private set; }
    public float RespawnTimer { get; private set; }

    public PickupProfile(GameItem gameItem) : base(gameItem)
    {
    }

    public PickupProfile(PickupProfile profile) : base(profile)
    {
    }

    protected override void SetAttributes()
    {
        base.SetAttributes();
        PickupProfileData attributes = (PickupProfileData)_attributes;
        InitialSpawnTimer = attributes.InitialSpawnTimer;
        RespawnTimer = attributes.RespawnTimer;
    }
}
