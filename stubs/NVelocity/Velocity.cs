// Stand-in for NVelocity (not served by any package registry): the members NVelocityShell calls.
// Velocity reads the template folder from a properties file and parses template files.
namespace NVelocity.App
{
    using System;
    using System.IO;
    using NVelocity.Exception;

    public static class Velocity
    {
        private static string loaderPath = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Reads "file.resource.loader.path" (relative to the program's folder) from a
        /// "key = value" properties file; without the file or the key, templates come from the
        /// program's folder.
        /// </summary>
        public static void Init(string propertiesFile)
        {
            loaderPath = AppDomain.CurrentDomain.BaseDirectory;
            if (!File.Exists(propertiesFile))
                return;
            foreach (string line in File.ReadAllLines(propertiesFile))
            {
                int eq = line.IndexOf('=');
                if (eq > 0 && !line.TrimStart().StartsWith("#")
                    && line.Substring(0, eq).Trim() == "file.resource.loader.path")
                    loaderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, line.Substring(eq + 1).Trim());
            }
        }

        /// <summary>
        /// Parses the named file of the template folder.
        /// </summary>
        public static Template GetTemplate(string name)
        {
            string file = Path.Combine(loaderPath, name);
            if (!File.Exists(file))
                throw new ResourceNotFoundException("Unable to find resource '" + name + "'");
            return new Template(name, File.ReadAllText(file));
        }
    }
}

namespace NVelocity.Exception
{
    public class ResourceNotFoundException : System.Exception
    {
        public ResourceNotFoundException(string message) : base(message) { }
    }

    public class ParseErrorException : System.Exception
    {
        public ParseErrorException(string message) : base(message) { }
    }
}
