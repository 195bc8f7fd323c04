namespace CallbackDefs
{
}
