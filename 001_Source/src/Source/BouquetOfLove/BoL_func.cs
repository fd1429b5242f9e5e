/*
 * Two singletons: a logger that forwards to the game log, and a translator that falls back to the
 * default language when the active one lacks the key.
 */
using RimWorld;
using Verse;

namespace BouquetOfLove
{
    public class Debug {
    	private static Debug debugMessage = new Debug();

        public static Debug GetInstance() {
            return debugMessage;
        }
    	
    	public void Print(string message) {
			Verse.Log.Message(message);    		
    	}
    }
	
	public class CommonFunc {
    	private static CommonFunc comFunc = new CommonFunc();

        public static CommonFunc GetInstance() {
            return comFunc;
        }
	
		public TaggedString BoL_TryTranslate(string key)
		{
			TaggedString result;
			if (!Verse.Translator.TryTranslate(key, out result))
			{
				// Fallback lookup used when the current language has no entry for the key.
				Verse.LanguageDatabase.defaultLanguage.TryGetTextFromKey(key, out result);
			}
			return result;
		}	
	}
}
