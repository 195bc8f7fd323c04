/// <summary>
/// Bundles an icon, world index, name and URL for one server entry, all set by the constructor.
/// </summary>
public struct ServerInfo
{
    public string Icon;
    public int WorldIndex;
    public string Name;
    public string Url;

    public ServerInfo(string icon, int worldIndex, string name, string url)
    {
        Icon = icon;
        WorldIndex = worldIndex;
        Name = name;
        Url = url;
    }
}
