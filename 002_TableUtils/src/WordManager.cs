using System.Linq;
using SimpleJSON;

public static class WordManager
{
    private static string[] _bannedWords;

    // 금칙어 테이블(BannedWordInfo)의 단어가 text 에 포함되어 있으면 그 단어를, 없으면 빈 문자열을 반환 (ignoreSpace 이면 띄어쓰기를 무시하고 비교)
    public static string GetBannedWord(string text, bool ignoreSpace)
    {
        if (_bannedWords == null)
            _bannedWords = JSONManager.GetSJObject("BannedWordInfo", true).Childs.Select(info => info["Word"].Value.ToLower()).Where(word => word.Length > 0).ToArray();

        string target = (text ?? string.Empty).ToLower();
        if (ignoreSpace)
            target = string.Concat(target.Where(c => !char.IsWhiteSpace(c)));

        return _bannedWords.FirstOrDefault(word => target.Contains(word)) ?? string.Empty;
    }
}
