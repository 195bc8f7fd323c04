public enum TFC_LOG
{
    INFO,
    PACKET,
    RESOURCE,
}
