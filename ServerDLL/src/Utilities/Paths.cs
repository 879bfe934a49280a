using System.Reflection;
using System.IO;

namespace ServerDLL.Utilities
{
    public class Paths
    {
        /// <summary>
        /// Returns the directory of this assembly with a trailing separator, e.g. C:\app\ for
        /// C:\app\Server.dll, or /app/ for /app/Server.dll.
        /// </summary>
        public static string GetCurrent()
        {
            string executable = Assembly.GetExecutingAssembly().Location;
            return Path.GetDirectoryName(executable) + Path.DirectorySeparatorChar;
        }
    }
}
