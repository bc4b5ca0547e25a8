using System;
using System.Reflection;

namespace Basics.Tests
{
    /// <summary>
    /// The services read the host application's version from Assembly.GetEntryAssembly(), which is null in the
    /// AppDomain xunit runs the tests in. Starting the stand-in application there (AppDomain.ExecuteAssembly)
    /// makes it the entry assembly, as the desktop application is under the real program.
    /// </summary>
    public static class AppHost
    {
        private static readonly object Lock = new object();

        public static void Start()
        {
            lock (Lock)
            {
                if (Assembly.GetEntryAssembly() == null)
                {
                    AppDomain.CurrentDomain.ExecuteAssembly(typeof(Basics.AppHost.Program).Assembly.Location);
                }
            }
        }
    }
}
