public enum IShareType
{
    /// <summary>
    /// None is the enum's default value, so an unset field means no sharing.
    /// </summary>
    None,           // Don't call ShareContent

    All,            // Share With All Devices (broadcast)
    User,           // Share With Specific User
    Asset,          // Share With Specific Asset (only if AR_Anchored)
    Document,       // Send A Document File 
    URL,            // Send A URL Link (or file)
    Broadcast,      // Share with all connectd including self
};
