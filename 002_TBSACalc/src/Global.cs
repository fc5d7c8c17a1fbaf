/*
 * Reads files embedded in this assembly, turning a bare filename into a resource name under the
 * TBSACalc prefix.
 */
using System.IO;
using System.Reflection;

namespace TBSACalc
{
    internal static class Global
    {
        private static readonly Assembly Assembly = typeof(Global).Assembly;

        public static Stream GetResourceStream(string filename)
        {
            return Assembly.GetManifestResourceStream("TBSACalc." + filename);
        }
    }
}
