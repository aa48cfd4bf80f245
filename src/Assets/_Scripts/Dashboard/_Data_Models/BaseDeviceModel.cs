/// <summary>
/// Holds the identity and capability data of one device, set once in the constructor and exposed
/// read-only through properties; only subclasses can change the protected fields. FriendlyName
/// falls back to a default label when the stored name is null or empty, and DisplayName builds a
/// label from that name.
/// </summary>
public class BaseDeviceModel
{
    private const string kDefaultControllerName = "Generic Controller Name";

    protected ulong serialNumber;
    protected uint productCode;
    protected string friendlyName;
    protected bool mappingSupported;
    protected uint version;

    public BaseDeviceModel(ulong serialNumber, uint productCode, string friendlyName, bool mappingSupported, uint version)
    {
        this.serialNumber = serialNumber;
        this.productCode = productCode;
        this.friendlyName = friendlyName;
        this.mappingSupported = mappingSupported;
        this.version = version;
    }

    public ulong SerialNumber
    {
        get { return serialNumber; }
    }

    public uint ProductCode
    {
        get { return productCode; }
    }

    public string FriendlyName
    {
        get
        {
            // A null or zero-length name gives kDefaultControllerName; a name of only spaces is
            // kept as is.
            return (friendlyName != null && friendlyName.Length > 0) ? friendlyName : kDefaultControllerName;
        }
    }

    public bool MappingSupported
    {
        get { return mappingSupported; }
    }

    public uint Version
    {
        get { return version; }
    }

    public string DisplayName(int index)
    {
        // The index is zero-based and is shown one-based, so index 0 gives the friendly name
        // followed by " 1".
        return string.Format("{0} {1}", FriendlyName, index + 1);
    }
}
