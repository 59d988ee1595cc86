using System.IO;
using System.Linq;

namespace RENSATRA.QQAssistant.Core.Util
{
    public static class ExDirectory
    {
        /// <summary>
        /// The files of dir that match any of the patterns, e.g. "*.png", "*.ico".
        /// </summary>
        public static string[] GetFiles(string dir, params string[] patterns)
        {
            return patterns.SelectMany(pattern => Directory.GetFiles(dir, pattern)).ToArray();
        }
    }
}
