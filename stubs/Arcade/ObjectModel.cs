// Stand-in for the maker's Arcade.ObjectModel (not served by any registry): the observable entity collection
// and the multilingual property reader, written from the calls the business code makes.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Arcade.ObjectModel
{
    public class EntityCollection<T> : ObservableCollection<T>
    {
        public EntityCollection()
        {
        }

        public EntityCollection(IEnumerable<T> items) : base(items)
        {
        }
    }

    public static class ObjectData
    {
        /// <summary>
        /// Value of the property suffixed with the language code (e.g. Label + "L2"); the plain property when
        /// that one is missing or empty.
        /// </summary>
        public static string GetMultilanguePropertyValue(string languageCode, object source, string propertyName)
        {
            var type = source.GetType();
            var translated = type.GetProperty(propertyName + languageCode)?.GetValue(source, null) as string;
            if (!string.IsNullOrEmpty(translated))
            {
                return translated;
            }
            return type.GetProperty(propertyName)?.GetValue(source, null) as string;
        }
    }
}
