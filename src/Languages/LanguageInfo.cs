/*
 * Keeps a fixed table of supported UI cultures keyed by culture name, each paired with a display
 * name written in that language. Instances come only from the private constructor used to fill the
 * table, and lookups return the shared instance or null.
 */
using System.Collections.Generic;

namespace Norremex.Languages
{
    public class LanguageInfo
    {
        public readonly static Dictionary<string, LanguageInfo> SuportLanguages = new Dictionary<string, LanguageInfo>()
            {
                {"en-US",new LanguageInfo("en-US","English")},
                {"zh-TW",new LanguageInfo("zh-TW","繁體中文")},
                {"zh-CN",new LanguageInfo("zh-CN","简体中文")},
                {"de-DE",new LanguageInfo("de-DE","Deutsch")},
                {"fr-FR",new LanguageInfo("fr-FR","Français")},
                {"ja-JP",new LanguageInfo("ja-JP","日本語")},
                                {"ko-KR",new LanguageInfo("ko-KR","한국어")}
        };
        public readonly string Name;
        private readonly string displayName;
        public string DisplayName { get { return this.displayName; } }
        private LanguageInfo(string name, string displayName)
        {
            this.Name = name;
            this.displayName = displayName;
        }
        /// <summary>
        /// The lookup is case-sensitive under the dictionary's default comparer, so "en-us" returns
        /// null; a null name throws from ContainsKey.
        /// </summary>
        public static LanguageInfo GetLanguageInfo(string name)
        {
            if (SuportLanguages.ContainsKey(name)) return SuportLanguages[name];
            return null;
        }

        /// <summary>
        /// Returns the native display name, so anything that shows these objects through ToString
        /// shows that name.
        /// </summary>
        public override string ToString()
        {
            return this.DisplayName;
        }
    }

}
