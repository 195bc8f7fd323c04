namespace TableUtils
{
    public class ChatMacroInfo : TableInfoBase
    {
        public ChatMacroInfo() : base("ChatMacroInfo")
        {
        }
    }
}
