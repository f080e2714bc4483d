/*
 * Command-line check of one file: prints its MD5, checks it against an expected hash and size when
 * both are given, compares two version strings when those follow too, and always ends by printing
 * the path Utility resolves for FOLDERID_Documents.
 */
using System;
using CommonUtils;

namespace Example
{
    // Usage: Example FILE [EXPECTED_MD5 EXPECTED_SIZE [VERSION1 VERSION2]]
    internal class Program
    {
        private static readonly Guid FOLDERID_Documents = new Guid("FDD39AD0-238F-46AF-ADB4-6C85480369C7");

        private static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("Usage: Example FILE [EXPECTED_MD5 EXPECTED_SIZE [VERSION1 VERSION2]]");
                return;
            }

            Console.WriteLine("MD5: {0}", Utility.GetMD5HashFromFile(args[0]));
            // Arguments are positional, so versions are read only after hash and size; long.Parse
            // throws on a non-numeric size.
            if (args.Length >= 3)
                Console.WriteLine("Valid: {0}", Utility.IsFileValid(args[0], args[1], long.Parse(args[2])));
            if (args.Length >= 5)
                Console.WriteLine("CompareVersion({0}, {1}): {2}", args[3], args[4], Utility.CompareVersion(args[3], args[4]));
            Console.WriteLine("Documents: {0}", Utility.GetKnownFolderPath(FOLDERID_Documents));
        }
    }
}
