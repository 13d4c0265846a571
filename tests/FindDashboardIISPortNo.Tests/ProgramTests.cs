/*
 * Checks that the program prints the port of the named site's first http binding. Run writes a
 * three-binding site list to a temporary file, names it in IIS_CONFIG_FILE and invokes the
 * assembly's entry point. It captures console output and returns what was printed.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace FindDashboardIISPortNo.Tests
{
    public class ProgramTests
    {
        // Runs the program's Main on a site list in the IIS stand-in's file and returns what it prints.
        static string Run(params string[] args)
        {
            string file = Path.GetTempFileName();
            // An https binding on 443 comes first, so the expected 8080 shows that https is passed
            // over and the later 9090 is never reached.
            File.WriteAllText(file, "<configuration><system.applicationHost><sites><site name=\"Dashboards\"><bindings>" +
                "<binding protocol=\"https\" bindingInformation=\"*:443:\" /><binding protocol=\"http\" bindingInformation=\"*:8080:\" />" +
                "<binding protocol=\"http\" bindingInformation=\"*:9090:\" /></bindings></site></sites></system.applicationHost></configuration>");
            Environment.SetEnvironmentVariable("IIS_CONFIG_FILE", file);
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // The entry point is found without naming its class; the args array is wrapped as
                // the single argument Main takes.
                Assembly.Load("FindDashboardIISPortNo").EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                // Restores the console and removes the file even if Main throws.
                Console.SetOut(console);
                File.Delete(file);
            }
            return output.ToString();
        }

        [Fact]
        public void PrintsThePortOfTheFirstHttpBinding()
        {
            Assert.Equal("8080" + Environment.NewLine, Run("Dashboards"));
        }

        [Fact]
        public void PrintsNoPortForAnUnknownSiteOrAMissingArgument()
        {
            // An unknown site prints an empty line, while a missing argument prints nothing at
            // all.
            Assert.Equal(Environment.NewLine, Run("Other"));
            Assert.Equal(string.Empty, Run());
        }
    }
}
