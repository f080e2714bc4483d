/*
 * Checks the Log front end by sending Console.Out to a buffer while it logs, then reading what
 * log4net wrote there through the Default wrapper's console set-up.
 */
using System;
using System.IO;
using Xunit;

namespace CommonUtils.Tests
{
    public class LogTests
    {
        /// <summary>
        /// Returns everything written to Console.Out while the action runs; the finally puts the
        /// real console back even when the action throws, so later tests still print normally.
        /// </summary>
        private static string Capture(Action action)
        {
            TextWriter original = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(original);
            }
            return writer.ToString();
        }

        [Fact]
        public void EWritesErrorLinesThroughLog4net()
        {
            var log = new Log("LogTests");
            string output = Capture(() =>
            {
                log.E("plain message");
                log.E("count {0}", 42);
                log.E(new InvalidOperationException("broken state"));
            });

            // The default console layout prints the level and then the logger name, so this proves
            // the name passed to Log reached log4net.
            Assert.Contains("ERROR LogTests", output);
            Assert.Contains("plain message", output);
            Assert.Contains("count 42", output);
            Assert.Contains("InvalidOperationException: broken state", output);
        }

        [Fact]
        public void DisabledLogWritesNothing()
        {
            var log = new Log("LogTestsOff", false, Log4netWrapper.Default);
            // All three overloads are called, so each one must check the enabled flag on its own.
            Assert.Equal("", Capture(() =>
            {
                log.E("hidden");
                log.E("hidden {0}", 1);
                log.E(new Exception("hidden"));
            }));
        }
    }
}
