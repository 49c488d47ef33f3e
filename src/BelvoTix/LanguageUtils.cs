/*
 * Maps Unity's system language to the game's Language. Generic and simplified Chinese both give
 * simplified Chinese; traditional Chinese, Japanese and Korean map to their own values; every
 * other language falls back to English.
 */
using UnityEngine;

namespace BelvoTix
{
    public static class LanguageUtils
    {
        public static Language GetSystemLanguage()
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                    return Language.ChineseSimplified;
                case SystemLanguage.ChineseTraditional:
                    return Language.ChineseTraditional;
                case SystemLanguage.Japanese:
                    return Language.Japanese;
                case SystemLanguage.Korean:
                    return Language.Korean;
                default:
                    return Language.English;
            }
        }
    }
}
