using System.Linq;

// 입력값 검사: 서버에 보내기 전에 형식이 맞는지 확인한다.
public static class ValidationChecker
{
    // 길드 이름: 비어 있지 않고, 앞뒤 공백이 없고, 글자·숫자·공백만 쓰며, 최대 길이(GuildConfigInfo.MaxGuildNameLength) 이하.
    public static bool IsValidGuildName(string guildName)
    {
        if (string.IsNullOrEmpty(guildName) || guildName.Trim() != guildName)
            return false;

        var maxLength = TableUtils.Tables.GuildConfigInfo.GetInt("MaxGuildNameLength");
        if (maxLength > 0 && guildName.Length > maxLength)
            return false;

        return guildName.All(c => char.IsLetterOrDigit(c) || c == ' ');
    }
}
