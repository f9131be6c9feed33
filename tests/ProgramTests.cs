/*
 * Runs the blp-res-checker entry point in the same process with a captured console, once on a
 * temporary folder of minimal BLP headers and once with no arguments. Run swaps the console
 * streams, invokes the entry point by reflection and returns the captured text. WriteBlp builds
 * each header file, and the folder test then checks the program's output.txt against them.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using Xunit;

namespace blp_res_checker.Tests
{
    // Both tests redirect the console, so they stay in one class and never run at the same time.
    public class ProgramTests
    {
        static string Run(params string[] args)
        {
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            // Empty input makes any console read by the program return end of input instead of
            // waiting.
            Console.SetIn(new StringReader(""));
            // args is wrapped in an object array so it arrives as the entry point's single
            // string[] parameter.
            Assembly.Load("blp-res-checker").EntryPoint.Invoke(null, new object[] { args });
            return output.ToString();
        }

        static void WriteBlp(string path, string signature, uint width, uint height)
        {
            // BinaryWriter writes integers little-endian: signature, two header words, width, height.
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(Encoding.ASCII.GetBytes(signature));
                writer.Write(0u);
                writer.Write(0u);
                writer.Write(width);
                writer.Write(height);
            }
        }

        [Fact]
        public void FolderCheckReportsValidAndBrokenFiles()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            string valid = Path.Combine(folder, "valid.blp");
            string broken = Path.Combine(folder, "sub", "broken.blp");
            string zero = Path.Combine(folder, "zero.blp");
            string tiny = Path.Combine(folder, "tiny.blp");
            WriteBlp(valid, "BLP1", 256, 128);
            WriteBlp(broken, "BLP1", 96, 64);
            WriteBlp(zero, "BLP1", 0, 64);
            WriteBlp(tiny, "BLP1", 1, 1);
            WriteBlp(Path.Combine(folder, "blp2.blp"), "BLP2", 256, 256);
            WriteBlp(Path.Combine(folder, "other.tga"), "BLP1", 3, 3);
            // A stale report checks that output.txt is overwritten, not appended to.
            File.WriteAllText(Path.Combine(folder, "output.txt"), "old report");

            string console = Run(folder);

            string report = File.ReadAllText(Path.Combine(folder, "output.txt"));
            string[] lines = report.Split(Environment.NewLine);
            // Total 5 counts blp2.blp, which falls in neither count, while other.tga is not
            // counted at all.
            Assert.Equal(new[] { "Total BLP files checked: 5", "Valid BLP files: 2", "Invalid BLP files: 2" }, lines[..3]);
            Assert.Contains($"{valid} is a valid file. Resolution: 256 x 128", lines);
            Assert.Contains($"{tiny} is a valid file. Resolution: 1 x 1", lines);
            Assert.Contains($"{broken} is a broken file. Resolution: 96 x 64", lines);
            Assert.Contains($"{zero} is a broken file. Resolution: 0 x 64", lines);
            Assert.DoesNotContain("blp2.blp", report);
            Assert.DoesNotContain("old report", report);
            // xUnit takes the expected prefix first, so the console output must begin with the
            // whole report.
            Assert.StartsWith(report, console);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void NoFolderPrintsTheHint()
        {
            Assert.Contains("Please drag and drop the folder onto the exe file.", Run());
        }
    }
}
