/*
 * Runs the built route generator as a child process in a fresh temporary folder, answers its input
 * with 2, then checks the two route files it writes against constants.txt and the network file
 * that constants.txt names. The input files are taken from the test output directory.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace RouFileGenerator.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void WritesTheRequestedRouteFiles()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            // The child runs with the temp folder as its working directory, so its input files
            // must be copied there first.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "constants.txt"), Path.Combine(dir, "constants.txt"));
            File.Copy(Path.Combine(AppContext.BaseDirectory, "example.net.xml"), Path.Combine(dir, "example.net.xml"));
            var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "RouGenerator2.0.dll") + "\"")
            {
                WorkingDirectory = dir,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process program = Process.Start(start))
            {
                program.StandardInput.WriteLine("2");
                // Closing stdin signals the end of input after the single answer.
                program.StandardInput.Close();
                // Both redirected streams are drained before WaitForExit so that a full pipe
                // buffer cannot stall the child.
                program.StandardOutput.ReadToEnd();
                program.StandardError.ReadToEnd();
                program.WaitForExit();
            }

            // Each constants line is split on single spaces, and the row index picks the setting:
            // row 0 holds the network file, row 1 the vType count, rows 2 to 7 the min and max
            // ranges, row 8 the flow count and row 9 the time limit.
            string[][] constants = File.ReadAllLines(Path.Combine(dir, "constants.txt")).Select(line => line.Split(' ')).ToArray();
            string[] edges = XDocument.Load(Path.Combine(dir, constants[0][1])).Root.Elements("edge").Select(edge => edge.Attribute("id").Value).ToArray();
            // The order matches constants rows 2 to 7, so attribute k is bounded by row k + 2; for
            // example, sigma (k = 5) uses row 7.
            string[] attributes = { "length", "maxSpeed", "accel", "decel", "speedDev", "sigma" };
            int maxTime = int.Parse(constants[9][1]);
            // Answering 2 must produce exactly gen0 and gen1, and sorting the names makes the
            // check independent of directory order.
            Assert.Equal(new[] { "gen0.rou.xml", "gen1.rou.xml" }, Directory.GetFiles(dir, "gen*").Select(Path.GetFileName).OrderBy(name => name));
            for (int i = 0; i < 2; i++)
            {
                XElement routes = XDocument.Load(Path.Combine(dir, "gen" + i + ".rou.xml")).Root;
                var vTypes = routes.Elements("vType").ToList();
                Assert.Equal(int.Parse(constants[1][1]), vTypes.Count);
                foreach (XElement vType in vTypes)
                {
                    for (int k = 0; k < attributes.Length; k++)
                    {
                        double value = double.Parse(vType.Attribute(attributes[k]).Value, CultureInfo.InvariantCulture);
                        Assert.InRange(value, double.Parse(constants[k + 2][1], CultureInfo.InvariantCulture), double.Parse(constants[k + 2][2], CultureInfo.InvariantCulture));
                    }
                }
                var flows = routes.Elements("flow").ToList();
                Assert.Equal(int.Parse(constants[8][1]), flows.Count);
                int[] begins = flows.Select(flow => int.Parse(flow.Attribute("begin").Value)).ToArray();
                // Flows must already appear in ascending order of begin time.
                Assert.Equal(begins.OrderBy(begin => begin), begins);
                // Begin times must lie between 0 and maxTime - 1 inclusive.
                Assert.All(begins, begin => Assert.InRange(begin, 0, maxTime - 1));
                foreach (XElement flow in flows)
                {
                    string from = flow.Attribute("from").Value, to = flow.Attribute("to").Value;
                    Assert.NotEqual(from, to);
                    Assert.Contains(from, edges);
                    Assert.Contains(to, edges);
                    // Neither endpoint may contain a colon.
                    Assert.DoesNotContain(':', from + to);
                    // Each flow's type must name a vType declared in the same file.
                    Assert.Contains(flow.Attribute("type").Value, vTypes.Select(vType => vType.Attribute("id").Value));
                }
            }
        }
    }
}
