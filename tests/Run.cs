using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using StandInDevice;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TBSACalc.Tests
{
    /// <summary>
    /// Starts the app through the start project on an empty data folder of the tests' own, and
    /// drives it with the device's commands, returning what the device printed.
    /// </summary>
    internal static class Run
    {
        static Run()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "TBSACalc.Tests." + Environment.ProcessId));
        }

        public static string Images => Directory.CreateDirectory(Path.Combine(FileSystem.AppDataDirectory, "Images")).FullName;

        public static void Start()
        {
            foreach (string file in Directory.GetFiles(FileSystem.AppDataDirectory, "*", SearchOption.AllDirectories))
                File.Delete(file);
            TBSACalc.Terminal.Program.Start();
        }

        /// <summary>
        /// Runs the start project as a program of its own, with the app's data in the given folder.
        /// </summary>
        public static string Terminal(string data, string input)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", typeof(TBSACalc.Terminal.Program).Assembly.Location)
            { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.Environment["XDG_DATA_HOME"] = data;
            using (Process process = Process.Start(start))
            {
                process.StandardInput.Write(input);
                process.StandardInput.Close();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }

        public static string Commands(params string[] lines)
        {
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            foreach (string line in lines) Phone.Execute(line);
            return output.ToString().Replace("\r", "");
        }

        /// <summary>
        /// Fills in Patient Information and goes on to the paint page.
        /// </summary>
        public static string Patient(string age, string ageUnit, string weight, string weightUnit)
        {
            return Commands($"type txtPatientAge {age}", $"pick pickerAgeSelection {ageUnit}",
                $"type txtPatientWeight {weight}", $"pick pickerWeight {weightUnit}", "click btnNext");
        }

        /// <summary>
        /// Selects the area on the paint page and covers all of its picture with strokes 15 pixels
        /// apart, in the units of the canvas as the screen shows it.
        /// </summary>
        public static string PaintAll(string area)
        {
            (double width, double height) = Canvas(Commands($"select LV {area}"));
            return Commands(Enumerable.Range(0, 11).SelectMany(i => Stroke(1, 0, (5 + 15 * i) * height / 160, width - 1, (5 + 15 * i) * height / 160)).ToArray());
        }

        public static (double Width, double Height) Canvas(string screen)
        {
            Match canvas = Regex.Match(screen, @"canvas (\d+)x(\d+)");
            return (double.Parse(canvas.Groups[1].Value), double.Parse(canvas.Groups[2].Value));
        }

        public static string[] Stroke(long id, double x1, double y1, double x2, double y2, string end = "Released")
        {
            return new[] { $"touch Pressed {id} {x1} {y1}", $"touch Moved {id} {x2} {y2}", $"touch {end} {id} {x2} {y2}" };
        }
    }
}
