namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Explicit values keep each member's number fixed if members are reordered.
    /// </summary>
    public enum Gender
    {
        Unknown = 0,
        Male = 1,
        Female = 2,
        
    }

    /// Enum representing Native Ad Type.
    public enum NativeAdType
    {
        CustomTemplate
    }

    /// <summary>
    /// Enum representing the state of a particular mediation adapter.
    /// </summary>
    public enum AdapterState
    {
        NotReady = 0,
        Ready = 1,
    }
}
