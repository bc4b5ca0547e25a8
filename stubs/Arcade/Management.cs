// Stand-in for the maker's Arcade.Management (not served by any registry): processor identification, written
// from the calls the business code makes. Without WMI it reads the processor name from /proc/cpuinfo.
using System;
using System.IO;
using System.Linq;

namespace Arcade.Management
{
    public class QueryHelper : IDisposable
    {
        public string GetProcessorIds()
        {
            return Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");
        }

        public string GetProcessorName()
        {
            const string cpuInfo = "/proc/cpuinfo";
            if (!File.Exists(cpuInfo)) return null;
            return File.ReadLines(cpuInfo).Where(l => l.StartsWith("model name"))
                .Select(l => l.Substring(l.IndexOf(':') + 1).Trim()).FirstOrDefault();
        }

        public void Dispose()
        {
        }
    }
}
