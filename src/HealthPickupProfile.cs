/*
 * Health pickup profile that reads heal amount, rate and an instant flag from the item's
 * CustomData JSON, on top of the shared pickup fields.
 */
using PlayFab.ClientModels;

public class HealthPickupProfile : PickupProfile
{
	public float Amount { get; private set; }
	public float Rate { get; private set; }
	public bool Instantaneous { get; private set; }

	public HealthPickupProfile(GameItem gameItem) : base(gameItem)
	{
	}

	public HealthPickupProfile(HealthPickupProfile profile) : base(profile)
	{
	}

	public override BaseProfile Clone()
	{
		return new HealthPickupProfile(this);
	}
	protected override void GetAttributes()
	{
		_attributes = HealthPickupProfileData.FromJson(gameItem.CustomData);
	}

	protected override void SetAttributes()
	{
		base.SetAttributes();
		HealthPickupProfileData attributes = _attributes as HealthPickupProfileData;
		Amount = attributes.Amount;
		Rate = attributes.Rate;
		bool isInstantaneous;
		// Instantaneous arrives as text, and TryParse leaves false for anything that doesn't parse
		// as a boolean, so "True" gives true and "yes" gives false.
		bool.TryParse(attributes.Instantaneous, out isInstantaneous);
		Instantaneous = isInstantaneous;
	}
}
