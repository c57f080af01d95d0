/// <summary>
/// The reply of the cloud script PerformDLCValidation: whether the check ran, and the DLC bundles
/// it granted.
/// </summary>
public class PerformDLCValidationResults
{
    public bool success;
    public string[] grantedBundleIds;
}
