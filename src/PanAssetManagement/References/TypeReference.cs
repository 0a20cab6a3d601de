namespace PanAssetManagement.References
{
    /// <summary>
    /// Reference to a type, chosen in the inspector. src only aliases it (SubscriptionAsyncPopupParams).
    /// </summary>
    public class TypeReference
    {
    }
}
