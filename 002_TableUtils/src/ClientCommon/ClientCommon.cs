namespace ClientCommon
{
}
