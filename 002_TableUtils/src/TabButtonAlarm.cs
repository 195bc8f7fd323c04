public class TabButtonAlarm : TabButton
{
}
