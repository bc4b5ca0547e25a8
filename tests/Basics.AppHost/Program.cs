namespace Basics.AppHost
{
    /// <summary>The host application's start: nothing to do, the tests call the services themselves.</summary>
    public static class Program
    {
        public static void Main()
        {
        }
    }
}
