namespace MyUtil
{
}
