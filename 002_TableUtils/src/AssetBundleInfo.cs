/// <summary>
/// Value type grouping one asset bundle's name, pathed name, URL, CRC text, version and size.
/// </summary>
public struct AssetBundleInfo
{
    public string AssetName;
    public string AssetNameWithPath;
    public string Url;
    public string Crc;
    public int Version;
    public int Size;

    /// <summary>
    /// Sets every field, so no field keeps its default.
    /// </summary>
    public AssetBundleInfo (
        string assetName,
        string assetNameWithPath,
        string url,
        string crc,
        int version,
        int size
    )
    {
        this.AssetName = assetName;
        this.AssetNameWithPath = assetNameWithPath;
        this.Url = url;
        this.Version = version;
        this.Crc = crc;
        this.Size = size;
    }
}
