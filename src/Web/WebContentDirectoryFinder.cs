/*
 * Finds the solution root by starting at the directory of the assembly holding this class and
 * walking up parent directories until one contains a file named Peltafen.Compliance.sln. It throws
 * when the assembly has no directory or when the filesystem root is passed without a match.
 */
using System.IO;
using System.Linq;

namespace Peltafen.Compliance.Web
{
    public static class WebContentDirectoryFinder
    {
        public static string CalculateContentRootFolder()
        {
            var coreAssemblyDirectoryPath = Path.GetDirectoryName(
                typeof(WebContentDirectoryFinder).Assembly.Location);
            if (coreAssemblyDirectoryPath == null)
            {
                throw new System.Exception("Could not find location of Peltafen.Compliance.Core assembly!");
            }

            var fileName = "Peltafen.Compliance.sln";
            var directoryInfo = new DirectoryInfo(coreAssemblyDirectoryPath);
            // string.Equals compares ordinally, so "peltafen.compliance.sln" would not stop the
            // search.
            while (!Directory.GetFiles(directoryInfo.FullName)
                       .Any(filePath => string.Equals(Path.GetFileName(filePath), fileName)))
            {
                if (directoryInfo.Parent == null)
                {
                    throw new System.Exception("Could not find content root folder!");
                }

                directoryInfo = directoryInfo.Parent;
            }

            return directoryInfo.FullName;
        }
    }
}
