using System;
using UnityEngine;

/// <summary>
/// One emote and the sprite shown for it, as listed in an EmoticonList.
/// </summary>
[Serializable]
public class EmoticonData
{
    public Constants.Emote type;
    public Sprite sprite;
}
