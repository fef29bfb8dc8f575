using System.IO;
using System.Linq;

namespace InstallerHelper
{
    static class Validator
    {
        /// <summary>
        /// Returns the path with every character that is invalid in a path taken out.
        /// </summary>
        public static string SecurityPathFilter(string path)
        {
            char[] invalid = Path.GetInvalidPathChars();
            return new string(path.Where(c => !invalid.Contains(c)).ToArray());
        }
    }
}
