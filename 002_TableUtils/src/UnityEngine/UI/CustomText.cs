using System;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
    public class CustomText : Text
    {
        private static readonly Regex KeyRegex = new Regex(@"\{([^{}]+)\}");
        private static readonly Regex ParamRegex = new Regex(@"\{(\d+)\}");

        private string _format;

        // 대입한 문자열의 {Key} 도 번역됨 (text = "{GuildSecession}")
        public override string text
        {
            get { return base.text; }
            set { base.text = translateText(value); }
        }

        public void SetText(string text, params object[] args)
        {
            _format = text ?? string.Empty;
            base.text = translateTextWithParams(_format, args);
        }

        public void SetTextParams(params object[] args)
        {
            if (_format == null)
                _format = text;
            base.text = translateTextWithParams(_format, args);
        }

        public static string translateText(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            return KeyRegex.Replace(text, match =>
            {
                string key = match.Groups[1].Value;
                if (ParamRegex.IsMatch(match.Value) || !TableUtils.Tables.TranslationString.ContainsKey(key))
                    return match.Value;
                return TableUtils.Tables.TranslationString.Get(key);
            });
        }

        public static string translateTextWithParams(string text, params object[] args)
        {
            string translated = translateText(text);
            if (args == null || args.Length == 0)
                return translated;

            return ParamRegex.Replace(translated, match =>
            {
                int index = int.Parse(match.Groups[1].Value);
                if (index >= args.Length)
                    return match.Value;
                return args[index] is string ? translateText((string)args[index]) : Convert.ToString(args[index]);   // a {Key} handed in is translated too
            });
        }

        public static string translateTextWithoutBracket(string key)
        {
            return translateText("{" + key + "}");
        }
    }
}
