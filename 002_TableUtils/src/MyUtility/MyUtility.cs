namespace MyUtility
{
}
