namespace GameDataEnum
{
}
