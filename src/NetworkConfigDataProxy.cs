using System.Collections.Generic;
using System;

/// <summary>
/// This class encapulsates the methods to fetch titlle data 
/// </summary>
/// 
/// <remarks> 
/// At the time of creation Title Data contained key values that were required to initialize
/// various game systems. Title Data keys are identified in the ConfigDataKeys enum. 
/// 
/// This class does not provide any provisions for updating Title Data because these values
/// are more appropriate to be set via PlayFab's Game Manager tool. 
/// </remarks>
/// 
public abstract class NetworkConfigDataProxy
{
    #region Abstract Functions
    /// <summary>
    /// Results arrive through the events below rather than a return value, so subscribe before
    /// calling.
    /// </summary>
    public abstract void FetchConfigData();
    #endregion

    #region Callback Properties
    public abstract event Action<Dictionary<string, string>> FetchConfigDataSucceeded;
    public abstract event Action<string> FetchConfigDataFailed;
    #endregion
}
