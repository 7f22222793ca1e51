// Stand-in for the outside extractor tools that ExtractionClass starts below RS_TOOLSROOT:
// RSG.Pipeline.RpfExtract.exe (--output DIR --overwrite PACK), RSG.Pipeline.ZipExtract.exe
// (--outputdir DIR PACK) and clipdump.exe (-clip FILE). One program stands under all three names
// and tells them apart by their arguments. The rpf pack format is not rebuilt: an .rpf is read as
// a zip archive. Nor is the clip format: clipdump only prints the clip's name and size.
using System;
using System.IO;
using System.IO.Compression;

namespace Extractors
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // The caller hands the pack or clip on with Windows backslashes.
            string input = args[args.Length - 1].Replace('\\', Path.DirectorySeparatorChar);
            try
            {
                if (Array.IndexOf(args, "-clip") >= 0)
                {
                    FileInfo clip = new FileInfo(input);
                    Console.WriteLine(clip.Name + ": " + clip.Length + " bytes");
                    return 0;
                }

                int output = Math.Max(Array.IndexOf(args, "--output"), Array.IndexOf(args, "--outputdir"));
                Directory.CreateDirectory(args[output + 1]);
                ZipFile.ExtractToDirectory(input, args[output + 1]);
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(input + ": " + ex.Message);
                return 1;
            }
        }
    }
}
