// Replacement for the maker's server models (Server.ServerModels): the base cloud-script request.
namespace Server.ServerModels
{
    /// <summary>A cloud-script call's parameters when the function needs none; serializes to an empty object.</summary>
    [System.Serializable]
    public class CloudCodeBaseRequest
    {
        public CloudCodeBaseRequest() { }
    }
}
