/*
 * Asset that maps rarity values to colors.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Chimera.Logging;

[CreateAssetMenu(menuName ="ScriptableObjects/RarityToColorList")]
public class RarityToColorList : ScriptableObject
{
    [SerializeField]
    private List<RarityToColor> _rarityToColor;

    public Color GetColorForRarity(Rarity rarity)
    {
        var defaultColor = Color.white;
        // With no match FirstOrDefault gives null and the color stays white. With duplicate
        // rarities only the first entry counts.
        var rarityToColorEntry = _rarityToColor.FirstOrDefault(data => data.Rarity == rarity);

        if(rarityToColorEntry != null)
        {
            defaultColor = rarityToColorEntry.Color;
        }
      
        return defaultColor;
    }
}

/// <summary>
/// One serializable rarity and color pair, edited in the asset's list.
/// </summary>
[System.Serializable]
public class RarityToColor
{
    public Rarity Rarity;
    public Color Color;
}
