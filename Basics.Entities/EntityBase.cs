using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace Basics.Entities
{
    /// <summary>Base of the entities: change notification and copies.</summary>
    public class EntityBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Shallow copy: the copy shares the referenced objects and lists of the original.</summary>
        public T Clone<T>() where T : EntityBase
        {
            return (T)MemberwiseClone();
        }
    }

    public static class EntityExtensions
    {
        /// <summary>Deep copy through the XML serializer.</summary>
        public static T Copy<T>(this T source)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.Serialize(stream, source);
                stream.Position = 0;
                return (T)serializer.Deserialize(stream);
            }
        }
    }

    public static class ModuleBasicsHelper
    {
        public static ModuleBasicsEnum ParseEnum(string module)
        {
            return (ModuleBasicsEnum)Enum.Parse(typeof(ModuleBasicsEnum), module, true);
        }
    }
}
