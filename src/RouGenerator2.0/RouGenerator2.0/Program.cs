/*
 * Reads settings from constants.txt and edge ids from a network file, then writes numbered route
 * XML files. Main first draws every vehicle type for every file, all reading the same settings
 * lines. It then writes each file's own slice of those types, followed by single-vehicle flows.
 * Each flow has a random type, a random pair of distinct edges and a sorted random start time. The
 * static helpers supply the random draws and the edge list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace RouFileGenerator
{
    class Program
    {
        /// <summary>
        /// Collects edge ids by splitting each line on double quotes, so the id is the text between
        /// the first pair of quotes.
        /// </summary>
        static List<string> GetEdges(string fileName)
        {
            List<string> Edges = new List<string>();
            StreamReader fileEdges = new StreamReader(fileName);
            while (!fileEdges.EndOfStream)
            {
                string line = fileEdges.ReadLine();
                string[] lineTab = line.Split('\"');
                // The match needs the exact four-space indent before <edge id=; other indents or
                // attribute orders are not picked up.
                if (lineTab.Length >= 2 && lineTab[0] == "    <edge id=")
                {
                    // Ids beginning with ':' are left out, so they never become a route's start or
                    // end.
                    if (lineTab[1][0] != ':')
                    {
                        Edges.Add(lineTab[1]);
                    }
                }
            }
            fileEdges.Close();
            return Edges;
        }

        /// <summary>
        /// Uniform draw in [a, b) rounded to two decimals, e.g. a=10, b=20, NextDouble 0.4567 gives
        /// 14.567, written as 14.57.
        /// </summary>
        public static double RandomBetween(double a, double b, Random random)
        {
            return Math.Round(a + random.NextDouble() * (b - a), 2);
        }

        /// <summary>
        /// Returns n values in [0, max); a max of 0 gives all zeros, and a negative max makes
        /// Random.Next throw.
        /// </summary>
        public static List<int> GenerateTimes(int n, int max, Random random)
        {
            List<int> Times = new List<int>();
            for(int i = 0; i < n; i++)
            {
                Times.Add(random.Next(max));
            }
            return Times;
        }

        /// <summary>
        /// Needs at least two distinct edge ids: an empty list throws on indexing, and a single
        /// distinct id keeps the retry loop going forever.
        /// </summary>
        public static string[] RandomRoute(List<string> edges, Random random)
        {
            string from, to;
            from = edges[random.Next(edges.Count)];
            do
            {
                to = edges[random.Next(edges.Count)];
            } while (from == to);
            return new string[] { from, to };
        }

        static void Main(string[] args)
        {
            var culture = new CultureInfo("en-GB");
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            Console.Write("Number of files to generate: ");
            int numberOfFiles = Int32.Parse(Console.ReadLine());
            Console.WriteLine("Started: " + DateTime.Now);
            Random random = new Random();
            List<string> edges = new List<string>();
            List<CarType> carTypesList = new List<CarType>();
            int flowCount = 0, maxTime = 0, numberOfTypes = 1;
            // numberOfTypes is 1 only for the first test and is overwritten from the file, so the
            // loop runs types × files times, e.g. 3 files and 2 types give 6 car types.
            for (int i=0; i < numberOfTypes * numberOfFiles; i++)
            {
                // The file is reopened on every pass, so each pass reads the same lines from the
                // top and draws a new car type.
                StreamReader constants = new StreamReader("constants.txt");
                //generating edges
                edges = GetEdges(constants.ReadLine().Split(' ')[1]);
                //car types
                numberOfTypes = Int32.Parse(constants.ReadLine().Split(' ')[1]);
                CarType carType = new CarType();
                string line = constants.ReadLine();
                // Upper bound is max+1 because Next excludes it, so "length 4 6" yields 4, 5 or 6.
                carType.length = random.Next(Int32.Parse(line.Split(' ')[1]), Int32.Parse(line.Split(' ')[2]) + 1);
                line = constants.ReadLine();
                carType.maxSpeed = RandomBetween(Convert.ToDouble(line.Split(' ')[1]), Convert.ToDouble(line.Split(' ')[2]), random);
                line = constants.ReadLine();
                carType.acceleration = RandomBetween(Convert.ToDouble(line.Split(' ')[1]), Convert.ToDouble(line.Split(' ')[2]), random);
                line = constants.ReadLine();
                carType.deceleration = RandomBetween(Convert.ToDouble(line.Split(' ')[1]), Convert.ToDouble(line.Split(' ')[2]), random);
                line = constants.ReadLine();
                carType.speedDev = RandomBetween(Convert.ToDouble(line.Split(' ')[1]), Convert.ToDouble(line.Split(' ')[2]), random);
                line = constants.ReadLine();
                carType.sigma = RandomBetween(Convert.ToDouble(line.Split(' ')[1]), Convert.ToDouble(line.Split(' ')[2]), random);
                carTypesList.Add(carType);
                //generating flows
                flowCount = Int32.Parse(constants.ReadLine().Split(' ')[1]);
                //generating times
                maxTime = Int32.Parse(constants.ReadLine().Split(' ')[1]);
                constants.Close();
            }

            // Edges, flowCount and maxTime from the last pass are shared by all files.
            for (int i = 0; i < numberOfFiles; i++)
            {
                string fileName = "gen" + i + ".rou.xml";
                StreamWriter newRou = new StreamWriter(fileName);
                newRou.WriteLine("<routes>");
                // writing car types to file
                for (int j=0; j < numberOfTypes; j++)
                {
                    // File i takes its own types, e.g. with 2 types file 1 uses entries 2 and 3,
                    // written as carType0 and carType1.
                    CarType currentType = carTypesList[numberOfTypes * i + j];
                    string toWrite = "<vType id=\"carType" + j + "\"";
                    toWrite += " length=\"" + currentType.length + "\"";
                    toWrite += " maxSpeed=\"" + currentType.maxSpeed + "\"";
                    toWrite += " accel=\"" + currentType.acceleration + "\"";
                    toWrite += " decel=\"" + currentType.deceleration + "\"";
                    toWrite += " speedDev=\"" + currentType.speedDev + "\"";
                    toWrite += " sigma=\"" + currentType.sigma + "\"";
                    toWrite += "/>";
                    newRou.WriteLine(toWrite);
                }
                List<int> times = GenerateTimes(flowCount, maxTime, random);
                // Sorting puts flows in ascending begin order, so car ids follow departure time.
                times.Sort();
                for (int j=0; j < flowCount; j++)
                {
                    string toWrite = "<flow id=\"car" + j + "\"";
                    // Picks from this file's types only, matching the carType ids written above.
                    toWrite += " type=\"carType" + random.Next(numberOfTypes) + "\"";
                    string[] route = RandomRoute(edges, random);
                    toWrite += " from=\"" + route[0] + "\"";
                    toWrite += " to=\"" + route[1] + "\"";
                    toWrite += " begin=\"" + times[j] + "\"";
                    // Equal begin and end with number 1 makes each flow a single vehicle at that
                    // time.
                    toWrite += " end=\"" + times[j] + "\"";
                    toWrite += " number=\"1\"/>";
                    newRou.WriteLine(toWrite);
                }
                newRou.WriteLine("</routes>");
                newRou.Close();
            }
            Console.WriteLine("Ended: " + DateTime.Now);
            // Waits for a key so the console stays open after the end time is shown.
            Console.ReadKey();
        }
    }
}
