// Stand-in for the maker's Arcade.Tools (not served by any registry): registry access, XML serialization and
// unit conversion with real factors, written from the calls the business code makes.
using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace Arcade.Tools
{
    public enum MessageLevel
    {
        Debug,
        Info,
        Warning,
        Error
    }

    public enum UnitLength
    {
        Millimeter = 0,
        MM = Millimeter,
        Centimeter,
        CM = Centimeter,
        Meter,
        Inch,
        Foot
    }

    public enum UnitSquare
    {
        SquareMillimeter = 0,
        MM2 = SquareMillimeter,
        SquareCentimeter,
        CM2 = SquareCentimeter,
        SquareInch
    }

    public enum UnitVolume
    {
        Litre,
        CubicInch
    }

    public enum UnitTemperature
    {
        DegreeCelsius,
        DegreeFahrenheit
    }

    public enum UnitMass
    {
        Kilogram,
        Pound
    }

    public class MetricConvertHelper
    {
        public static MetricConvertHelper Instance { get; } = new MetricConvertHelper();

        // Size of each unit in millimetres, square millimetres and litres.
        private static readonly double[] LengthFactors = { 1.0, 10.0, 1000.0, 25.4, 304.8 };
        private static readonly double[] SquareFactors = { 1.0, 100.0, 645.16 };
        private static readonly double[] VolumeFactors = { 1.0, 0.016387064 };

        public double ConvertLength(double value, UnitLength from, UnitLength to)
        {
            return value * LengthFactors[(int)from] / LengthFactors[(int)to];
        }

        public double ConvertSquare(double value, UnitSquare from, UnitSquare to)
        {
            return value * SquareFactors[(int)from] / SquareFactors[(int)to];
        }

        public double ConvertVolume(double value, UnitVolume from, UnitVolume to)
        {
            return value * VolumeFactors[(int)from] / VolumeFactors[(int)to];
        }
    }

    public static class XmlHelper
    {
        public static string Serialize<T>(T value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static T DeserializeString<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        public static void SerializeToFile<T>(T value, string path)
        {
            File.WriteAllText(path, Serialize(value));
        }

        public static T DeserializeFile<T>(string path)
        {
            return DeserializeString<T>(File.ReadAllText(path));
        }
    }

    /// <summary>Reads and writes values under a base key of HKEY_LOCAL_MACHINE or HKEY_CURRENT_USER.</summary>
    public class RegistryHelper : IDisposable
    {
        private readonly string _baseKey;

        public RegistryHelper(string baseKey)
        {
            _baseKey = baseKey;
        }

        public string GetHKLocalMachineStringValue(string subKey, string name)
        {
            return GetValue(Registry.LocalMachine, subKey, name);
        }

        public void SetHKLocalMachineValue(string subKey, string name, string value)
        {
            SetValue(Registry.LocalMachine, subKey, name, value);
        }

        public string GetHKCurrentUserStringValue(string subKey, string name)
        {
            return GetValue(Registry.CurrentUser, subKey, name);
        }

        public void SetHKCurrentUserValue(string subKey, string name, string value)
        {
            SetValue(Registry.CurrentUser, subKey, name, value);
        }

        public void CreateHKCurrentUserKey(string subKey)
        {
            Registry.CurrentUser.CreateSubKey(_baseKey + "\\" + subKey)?.Dispose();
        }

        private string GetValue(RegistryKey root, string subKey, string name)
        {
            using (var key = root.OpenSubKey(_baseKey + "\\" + subKey))
            {
                object value = key?.GetValue(name);
                if (value == null)
                {
                    throw new ArgumentException("KeyNotFound");
                }
                return value.ToString();
            }
        }

        private void SetValue(RegistryKey root, string subKey, string name, string value)
        {
            using (var key = root.CreateSubKey(_baseKey + "\\" + subKey))
            {
                key.SetValue(name, value);
            }
        }

        public void Dispose()
        {
        }
    }
}
