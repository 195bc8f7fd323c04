public class TabButtonAlarm : TabButton { }
