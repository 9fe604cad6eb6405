/*
 * Runs the CreateGUID entry point with the console swapped for an in-memory writer and reader,
 * then checks its output and that it read the input.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace E_START_App_v4.Tests
{
    public class CreateGuidTests
    {
        [Fact]
        public void MainPrintsHundredUpperCaseGuidsAndReadsTheEnter()
        {
            StringWriter output = new StringWriter();
            StringReader input = new StringReader("\n");
            TextWriter oldOut = Console.Out;
            TextReader oldIn = Console.In;
            Console.SetOut(output);
            Console.SetIn(input);
            try
            {
                Assembly.Load("CreateGUID").EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetOut(oldOut);
                Console.SetIn(oldIn);
            }
            string[] lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal(101, lines.Length);
            Assert.Equal("", lines[100]);
            // The trailing empty string counts once among the distinct values, so subtracting 1
            // leaves 100, meaning no two lines repeat.
            Assert.Equal(100, lines.Distinct().Count() - 1);
            Assert.All(lines.Take(100), l => Assert.Matches("^[0-9A-F]{8}(-[0-9A-F]{4}){3}-[0-9A-F]{12}$", l));
            // Peek gives -1 only after the one line break has been read.
            Assert.Equal(-1, input.Peek());
        }
    }
}
