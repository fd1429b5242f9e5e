/*
 * Provides two process-wide singletons: a debug printer that the job driver calls while scanning
 * relations, and a translation helper that looks a key up in the active language and falls back to
 * the default language.
 */
using Verse;
using RimWorld;

namespace BouquetOfLove
{
    public class Debug
    {
        private static Debug debugMessage = new Debug();
        public static Debug GetInstance() { return debugMessage; }

        public void Print(string message)
        {
        }
    }

    // 공통적으로 사용하는 메소드 모음
    public class CommonFunc
    {
        private static CommonFunc comFunc = new CommonFunc();
        public static CommonFunc GetInstance() { return comFunc; }

        // 키에 해당하는 단어를 번역된 언어의 문자열로 보냄, 없으면 English로
        public string BoL_TryTranslate(string key)
        {
            string text;
            if (!Translator.TryTranslate(key, out text))
            {
                LanguageDatabase.defaultLanguage.TryGetTextFromKey(key, out text);
            }
            return text;
        }
    }
}
