/*
 * Holds the current match's settings and the player's room-search filters in two Photon hashtables
 * behind a lazily created shared instance. Typed properties read a fixed key with a fallback
 * default and write the boxed value back, while the generic Set/Get methods reach the same tables
 * by any key. Filters last between sessions as one delimited string: the constructor parses it
 * from PlayerPrefs, SaveFilterSetting writes it back, and ResetFilterSettings deletes it.
 * GetRoomProperties hands out the live game-settings table itself, so later property writes show
 * up in it.
 */
using UnityEngine;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class GameSettingsManager
{
	const char FILTER_OBJECT_DELIMEIER = '|';
	const char FILTER_ITEM_DELIMITER = ',';
    const string STRING_TRUE = "True";

    /// <summary>
    /// Set by the constructor, so any direct `new GameSettingsManager()` replaces the instance that
    /// Instance returns.
    /// </summary>
    static GameSettingsManager _instance;

	/// <summary>
	/// Getters cast stored values straight back, so a value put in through SetGameSetting with
	/// another type (a long under "Rank", say) makes the typed getter throw InvalidCastException.
	/// </summary>
	ExitGames.Client.Photon.Hashtable _gameSettings = new ExitGames.Client.Photon.Hashtable();
	ExitGames.Client.Photon.Hashtable _filterSettings = new ExitGames.Client.Photon.Hashtable();

	public GameSettingsManager ()
	{
		_instance = this;
		// An empty or malformed stored string leaves both filter lists null and
		// FilterPasswordedRooms false; see ParseFilterSettings.
		ParseFilterSettings(PlayerPrefs.GetString("FilterSettings", string.Empty));
	}

	public static GameSettingsManager Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = new GameSettingsManager();
			}
			return _instance;
		}
	}

	#region Game Setting Properties
	public string RoomName
	{
		get
		{
			if(_gameSettings.ContainsKey("RoomName"))
			{
				return (string)_gameSettings["RoomName"];
			}
			return null;
		}
		set { _gameSettings["RoomName"] = value; }
	}

	public int Rank
	{
	    get
	    {
	        if (_gameSettings.ContainsKey("Rank"))
	        {
	            return (int) _gameSettings["Rank"];
	        }
	        // Returned while no rank has been set; nothing is stored in the table until the setter
	        // runs.
	        return 1000;
	    }
	    set { _gameSettings["Rank"] = value; }
	}

	public string LevelName
	{
		get
		{
			if(_gameSettings.ContainsKey("Level"))
			{
				return (string)_gameSettings["Level"];
			}
			return null;
		}
		set { _gameSettings["Level"] = value; }
	}

	public bool LobbyRoom
	{
	    get
	    {
	        if (_gameSettings.ContainsKey("LobbyRoom"))
	        {
	            return (bool) _gameSettings["LobbyRoom"];
	        }
	        return false;
	    }
	    set { _gameSettings["LobbyRoom"] = value; }
	}

	public bool GameStarted
	{
		get
		{
			if(_gameSettings.ContainsKey("Started"))
			{
				return (bool)_gameSettings["Started"];
			}
			return false;
		}
		set { _gameSettings["Started"] = value; }
	}

	public int NumberOfTeams
	{
	    get
	    {
	        if (_gameSettings.ContainsKey("TeamCount"))
	        {
	            return (int) _gameSettings["TeamCount"];
	        }

	        return 2; //Two teams default
	    }
	    set { _gameSettings["TeamCount"] = value; }
	}

	public bool FriendlyFire
	{
	    get
	    {
	        if (_gameSettings.ContainsKey("FF"))
	        {
	            return (bool) _gameSettings["FF"];
	        }
	        return false;
	    }
	    set { _gameSettings["FF"] = value; }
	}

    public Enums.GameModeType CurrentGameMode
    {
        get
        {
            if (_gameSettings.ContainsKey("GameMode"))
            {
                // The setter stores the enum's name, so Enum.Parse turns it back; a name that is
                // not a member throws ArgumentException.
                return (Enums.GameModeType)System.Enum.Parse(typeof(Enums.GameModeType), (string)_gameSettings["GameMode"]);
            }
            return Enums.GameModeType.TimedMatch; //Default Game Mode 
        }
        set { _gameSettings["GameMode"] = value.ToString(); }
    }

	public float MatchLength
	{
	    get
	    {
	        if (_gameSettings.ContainsKey("MatchLength"))
	        {
	            return (float) _gameSettings["MatchLength"];
	        }
	        return 0f;
	    }
	    set { _gameSettings["MatchLength"] = value; }
	}

    public bool IsChallenge
    {
        get
        {
            if (_gameSettings.ContainsKey("IsChallenge"))
            {
                return (bool)_gameSettings["IsChallenge"];
            }
            return false;
        }
        set { _gameSettings["IsChallenge"] = value; }
    }

    public int PointLimit
	{
		get
		{
			if(_gameSettings.ContainsKey("MatchEndPoint"))
			{
				return (int)_gameSettings["MatchEndPoint"];
			}
			return 5; //Default point limit
		}
		set { _gameSettings["MatchEndPoint"] = value; }
	}

	public string Password
	{
		get 
        {
            if(_gameSettings.ContainsKey("PrivateMatch"))
            {
                return (string)_gameSettings["PrivateMatch"];
            }
            // Empty string rather than null, unlike RoomName and LevelName, so callers can test
            // Length without a null check.
            return string.Empty;
        }
        set 
        { 
            _gameSettings["PrivateMatch"] = value;
        }
	}

    public string[] Invites
    {
        get
        {
            if (_gameSettings.ContainsKey("Invites"))
            {
                return (string[])_gameSettings["Invites"];
            }
            return null;
        }
        set
        {
            _gameSettings["Invites"] = value;
        }
    }
    #endregion

    #region Filter Setting Properties
    public List<string> FilterLevel
	{
		get
		{
            if (_filterSettings.ContainsKey("Level"))
			{
                return (List<string>)_filterSettings["Level"];
			}
			return null;
		}
        set { _filterSettings["Level"] = value; }
	}

	public List<Enums.GameModeType> FilterGameMode
	{
		get
		{
            if (_filterSettings.ContainsKey("GameMode"))
			{
                return (List<Enums.GameModeType>)_filterSettings["GameMode"];
			}
			return null;
		}
        set { _filterSettings["GameMode"] = value; }
	}

    /// <summary>
    /// Kept outside _filterSettings, so replacing that hashtable does not clear it; both reset
    /// methods set it to false explicitly.
    /// </summary>
    public bool FilterPasswordedRooms
    {
        get;
        set;
    }
    #endregion

    public void SaveFilterSetting()
    {
        PlayerPrefs.SetString("FilterSettings", GetFilterSettingsAsString());
    }

	#region Filter Setting Methods
	/// <summary>
	/// Joins modes as integers, then levels as given, then the flag; an empty or null list still
	/// contributes its '|', so the string always has three groups. With no filters at all it yields
	/// "||False".
	/// </summary>
	string GetFilterSettingsAsString()
	{
		//Input format: GameModes|Levels|Passworded
		//Ex: 1,2,3|Lvl1,Lvl2|True
		string filters = string.Empty;
        if ( FilterGameMode != null && FilterGameMode.Count > 0 )
		{
            for (int i = 0; i < FilterGameMode.Count; ++i )
			{
                // Every item but the last is followed by ','; the last closes the group with '|'.
                // Modes with values 2 and 5 give "2,5|".
                if ( i < FilterGameMode.Count - 1 )
                {
                    filters += ((int)FilterGameMode[i]) + "" + FILTER_ITEM_DELIMITER;
                }
                else
                {
                    filters += ((int)FilterGameMode[i]) + "" + FILTER_OBJECT_DELIMEIER;
                }
			}
		}
        else
        {
            filters += FILTER_OBJECT_DELIMEIER;
        }
        if (FilterLevel != null && FilterLevel.Count > 0)
		{
            for (int i = 0; i < FilterLevel.Count; ++i)
            {
                if (i < FilterLevel.Count - 1)
                {
                    filters += FilterLevel[i] + "" + FILTER_ITEM_DELIMITER;
                }
                else
                {
                    filters += FilterLevel[i] + "" + FILTER_OBJECT_DELIMEIER;
                }
            }
		}
        else
        {
            filters += FILTER_OBJECT_DELIMEIER;
        }
        filters += "" + FilterPasswordedRooms.ToString();
		return filters;
	}

	void ParseFilterSettings(string filters)
	{
        // Needs exactly three groups; the empty string stored on first run splits into one group
        // and is ignored.
        string[] filterGroups = filters.Split(FILTER_OBJECT_DELIMEIER);

        if (filterGroups.Length == 3)
        {
            // An empty group leaves the list as it was (null after construction) instead of making
            // a list that holds one empty entry.
            if (filterGroups[0].Length > 0)
		    {
                string[] gameModeIndices = filterGroups[0].Split(FILTER_ITEM_DELIMITER);
			    List<Enums.GameModeType> gameModes = new List<Enums.GameModeType>();
                foreach ( string index in gameModeIndices )
				{
                    // Modes are stored as their integer values, matching the casts in
                    // GetFilterSettingsAsString.
                    gameModes.Add((Enums.GameModeType)(int.Parse(index)));
				}
			    FilterGameMode = gameModes;
		    }

            if (filterGroups[1].Length > 0)
		    {
                string[] filteredLevels = filterGroups[1].Split(FILTER_ITEM_DELIMITER);
                List<string> levels = new List<string>();
                foreach (string level in filteredLevels)
                {
                    levels.Add(level);
                }
			    FilterLevel = levels;
		    }

            // Compared case-sensitively to "True", which is what bool.ToString writes; any other
            // text counts as false.
            if (filterGroups[2] == STRING_TRUE)
		    {
                FilterPasswordedRooms = true;
		    }
		    else
		    {
                FilterPasswordedRooms = false;
		    }
        }
	}
	#endregion

	#region Setting Accessors/Mutators
	public void SetGameSetting(string settingProperty, object property)
	{
		_gameSettings[settingProperty] = property;
	}

	public object GetGameSetting(string settingProperty)
	{
		if(_gameSettings.ContainsKey(settingProperty))
		{
			return _gameSettings[settingProperty];
		}
		// Logs and returns null for a missing key, so a null result can't be told apart from a
		// stored null.
		Debug.Log("GameSettingsManager.cs, GetGameSetting(string): _gameSettings does not contain key: " + settingProperty);
		return null;
	}

	public void SetFilterSetting(string filterProperty, object property)
	{
		_filterSettings[filterProperty] = property;
	}

	public object GetFilterSetting(string filterProperty)
	{
		if(_filterSettings.ContainsKey(filterProperty))
		{
			return _filterSettings[filterProperty];
		}
		Debug.Log("GameSettingsManager.cs, GetFilterSettings(string): _filterSettings does not contain key: " + filterProperty);
		return null;
	}

	public void ResetFilterSettings()
	{
		// Replacing the table drops every filter key, including any added through
		// SetFilterSetting; deleting the PlayerPrefs key means the next constructor starts with no
		// filters.
		_filterSettings = new ExitGames.Client.Photon.Hashtable();
        FilterGameMode = null;
        FilterLevel = null;
        FilterPasswordedRooms = false;
        PlayerPrefs.DeleteKey("FilterSettings");
	}

	/// <summary>
	/// Returns the live table, not a copy: changes made through it, or later through the
	/// properties, are seen by both sides.
	/// </summary>
	public ExitGames.Client.Photon.Hashtable GetRoomProperties()
	{
		return _gameSettings;
	}

	public void ResetGameSettings()
	{
		_gameSettings = new ExitGames.Client.Photon.Hashtable();
        FilterGameMode = null;
        FilterLevel = null;
        FilterPasswordedRooms = false;
        PlayerPrefs.DeleteKey("FilterSettings");
    }
	#endregion
}
