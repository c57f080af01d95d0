/*
 * A store's id, name, description and its own copy of the item list. CostOf finds an item by
 * GameItemId and returns its cost per currency.
 */
using System.Linq;
using System.Collections.Generic;
using Chimera.Logging;

public class StoreData
{
    public readonly string ID;
    public readonly IList<BaseProfile> Items;
    public readonly string Name;
    public readonly string Description;
    public StoreData( string id , List<BaseProfile> storeItems, string name, string description)
    {
        ID = id;
        // Copying means later changes to the caller's list do not reach the store; readonly only
        // blocks reassigning the field.
        Items = new List<BaseProfile>(storeItems);
        Name = name;
        Description = description;
    }

    public Dictionary<Enums.CurrencyType, uint> CostOf(BaseProfile profile)
    {
        var item = Items.FirstOrDefault(x => x.GameItemId == profile.GameItemId);

        // An item outside this store logs an error and gets a cost of 1 GP instead of null.
        if(item == null)
        {
            UnityEngine.Debug.LogErrorFormat("{0} is not in store {1}", profile.GameItemId, ID);
            return new Dictionary<Enums.CurrencyType, uint> { {Enums.CurrencyType.GP, 1} };
        }

        return item.Cost;
    }
}
