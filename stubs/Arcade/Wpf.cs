// Stand-in for the maker's Arcade.Wpf.i18n (not served by any registry): the translation manager of the user
// interface, written from the calls the business code makes.
using System.Resources;
using System.Threading;

namespace Arcade.Wpf.i18n
{
    public class TranslationManager
    {
        public static TranslationManager Instance { get; } = new TranslationManager();

        /// <summary>Source of the translations, set by the host program.</summary>
        public ResourceManager TranslationProvider { get; set; }

        /// <summary>Translation of the key for the current UI culture, or the key itself when there is none.</summary>
        public object Translate(string key)
        {
            string value = TranslationProvider?.GetString(key, Thread.CurrentThread.CurrentUICulture);
            return string.IsNullOrEmpty(value) ? key : value;
        }
    }
}
