using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset listing every emote with its sprite; the broadcaster looks emotes up here by type.
/// </summary>
[CreateAssetMenu(fileName = "EmoticonList", menuName = "Emotes/Emoticon List")]
public class EmoticonList : ScriptableObject
{
    [SerializeField]
    private List<EmoticonData> _emoticons = new List<EmoticonData>();

    /// <summary>
    /// The first entry of that type, or null when the list has none.
    /// </summary>
    public EmoticonData GetByType(Constants.Emote type)
    {
        return _emoticons.Find(emoticon => emoticon.type == type);
    }
}
