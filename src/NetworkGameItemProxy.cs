/*
 * FetchAllGameItems starts a fetch whose result arrives later as an item list or an error string
 * through the events.
 */
using System;
using System.Collections.Generic;

public abstract class NetworkGameItemProxy
{
    #region Abstract Functions
    public abstract void FetchAllGameItems();
    #endregion

    #region Callback Properties
    public abstract event Action<List<GameItem>> FetchGameItemsSucceeded;
    public abstract event Action<string> FetchGameItemsFailed;
    #endregion
}
