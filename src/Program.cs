/*
 * Scans a folder and its subfolders for .blp files and reads each file's header. Files whose
 * signature is "BLP1" are sorted into valid or broken lists, depending on whether both stored
 * dimensions are powers of two; files with other signatures are skipped. A summary and both lists
 * go to output.txt in the scanned folder and to the console, then the program waits for Enter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace blp_res_checker
{
    class Program
    {
        static void Main(string[] args)
        {
            // Without a folder argument it prints a hint and waits, so the console window stays
            // open.
            if (args.Length == 0)
            {
                Console.WriteLine("Please drag and drop the folder onto the exe file.");
                Console.ReadLine();
                return;
            }

            string folderPath = args[0];
            string[] files = Directory.GetFiles(folderPath, "*.blp", SearchOption.AllDirectories);

            List<string> validFiles = new List<string>();
            List<string> invalidFiles = new List<string>();

            foreach (string file in files)
            {
                using (FileStream fs = File.OpenRead(file))
                {
                    byte[] signature = new byte[4];
                    fs.Read(signature, 0, signature.Length);

                    if (Encoding.Default.GetString(signature) != "BLP1")
                        continue;

                    // Skips 8 bytes past the signature, so width is read at offset 12 and height
                    // at offset 16.
                    fs.Seek(8, SeekOrigin.Current);

                    byte[] resBytes = new byte[8];
                    fs.Read(resBytes, 0, resBytes.Length);

                    // Decoded in the machine's byte order.
                    uint width = BitConverter.ToUInt32(resBytes, 0);
                    uint height = BitConverter.ToUInt32(resBytes, 4);

                    if (!IsPowerOfTwo(width) || !IsPowerOfTwo(height))
                    {
                        invalidFiles.Add($"{file} is a broken file. Resolution: {width} x {height}");
                    }
                    else
                    {
                        validFiles.Add($"{file} is a valid file. Resolution: {width} x {height}");
                    }
                }
            }

            string outputPath = Path.Combine(folderPath, "output.txt");
            using (StreamWriter sw = new StreamWriter(outputPath))
            {
                // This total includes skipped non-BLP1 files, so valid plus invalid can be less
                // than it.
                WriteOutput(sw, $"Total BLP files checked: {files.Length}");
                WriteOutput(sw, $"Valid BLP files: {validFiles.Count}");
                WriteOutput(sw, $"Invalid BLP files: {invalidFiles.Count}");
                WriteOutput(sw, "\nInvalid Files:");
                foreach (string invalidFile in invalidFiles)
                    WriteOutput(sw, invalidFile);

                WriteOutput(sw, "\nValid Files:");
                foreach (string validFile in validFiles)
                    WriteOutput(sw, validFile);
            }

            Console.WriteLine("\nThe results have been written to " + outputPath);
            Console.ReadLine();
        }

        static bool IsPowerOfTwo(uint x)
        {
            // x & (x - 1) clears the lowest set bit: 256 & 255 = 0 passes, 300 & 299 = 296 fails;
            // zero is excluded separately because 0 & 0xFFFFFFFF is 0.
            return (x != 0) && ((x & (x - 1)) == 0);
        }

        static void WriteOutput(StreamWriter sw, string output)
        {
            sw.WriteLine(output);
            Console.WriteLine(output);
        }
    }
}
