/*
 * Runs the built solver in a child process and checks its console output for three kinds of run: a
 * staged run, an error run, and a run split into random weighted steps. Run returns the exit code,
 * the non-empty output lines and the text of standard error. Each test compares those lines with
 * the expected "queue-e::" lines.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace SolverDummy.Tests
{
    public class ProgramTests
    {
        // Starts the built program as its users do, with `dotnet SolverDummy.dll <args>`.
        static (int ExitCode, string[] Lines, string Error) Run(params string[] args)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "SolverDummy.dll"));
            foreach (var arg in args)
            {
                start.ArgumentList.Add(arg);
            }
            using var process = Process.Start(start);
            // Standard error is read asynchronously while standard output is read to the end, so
            // the child cannot stall on a full error pipe before it closes standard output.
            var error = process.StandardError.ReadToEndAsync();
            // Blank lines are dropped here, and the trailing '\r' is trimmed below, so the
            // expected arrays match on either line-ending style.
            var lines = process.StandardOutput.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries);
            process.WaitForExit();
            return (process.ExitCode, lines.Select(l => l.TrimEnd('\r')).ToArray(), error.Result);
        }

        [Fact]
        public void StagedRunTicksCeilOfAFifthPerStageAndTwiceInStageThree()
        {
            // With one second, stages 1, 2 and 4 each print one tick and stage 3 prints two. The
            // tick count runs on from 1 to 5 across the stages rather than restarting.
            var (exitCode, lines, _) = Run("go", "1");

            Assert.Equal(0, exitCode);
            Assert.Equal(new[]
            {
                "queue-e::debug|Starting dummy solver...",
                "queue-e::update|[1/4]Reading input...",
                "queue-e::log|Running for 1 second(s)",
                "queue-e::warn|Reading input took too long.",
                "Lorem ipsum between steps",
                "queue-e::update|[2/4]Parsing input...",
                "queue-e::log|Running for 2 second(s)",
                "Lorem ipsum between steps",
                "queue-e::error|Input doesn't contain any definition for Client",
                "queue-e::update|[3/4]Optimizing...",
                "queue-e::log|Running for 3 second(s)",
                "queue-e::log|Running for 4 second(s)",
                "queue-e::warn|Optimized with 0.52 gap",
                "Lorem ipsum between steps",
                "queue-e::update|[4/4]Writing output...",
                "queue-e::log|Running for 5 second(s)",
                "queue-e::warn|Output is really big.",
                "Lorem ipsum between steps",
                "queue-e::debug|Ending dummy solver...",
            }, lines);
        }

        // An error mode in any letter case, or no arguments at all (ERROR for 30 seconds, so six
        // ticks in each of stages 1 and 2), throws after the first tick of stage 3.
        [Theory]
        [InlineData(2, "Error", "1")]
        [InlineData(12)]
        public void ErrorRunThrowsInStageThree(int ticks, params string[] args)
        {
            var (exitCode, lines, error) = Run(args);

            Assert.NotEqual(0, exitCode);
            Assert.Contains("Dummy exception to see how it goes", error);
            // The stage-3 update must be the last output line, so the counted ticks come only from
            // stages 1 and 2. For example, "Error 1" gives one tick in each, which makes 2.
            Assert.Equal("queue-e::update|[3/4]Optimizing...", lines.Last());
            Assert.Equal(ticks, lines.Count(l => l.StartsWith("queue-e::log|Running for")));
        }

        [Fact]
        public void RandomStepsShareTheSecondsByWeight()
        {
            var (exitCode, lines, _) = Run("go", "3", "2");

            Assert.Equal(0, exitCode);
            string Value(int index, string name)
            {
                var prefix = $"queue-e::log|{name}: ";
                Assert.StartsWith(prefix, lines[index]);
                return lines[index].Substring(prefix.Length);
            }
            // The first four output lines are Randoms, Sum, Seconds and Randoms again. The step
            // lines start after them.
            var weights = Value(0, "Randoms").Split(", ").Select(int.Parse).ToArray();
            Assert.Equal(2, weights.Length);
            Assert.All(weights, w => Assert.InRange(w, 2, 9));
            var sum = weights.Sum();
            Assert.Equal(sum.ToString(), Value(1, "Sum"));
            Assert.Equal("3", Value(2, "Seconds"));
            var shares = Value(3, "Randoms").Split(", ").Select(int.Parse).ToArray();
            // Each share is the seconds scaled by weight over sum and rounded. For example,
            // weights 4 and 6 give 1.2 and 1.8, which round to 1 and 2.
            Assert.Equal(weights.Select(w => (int)Math.Round(3.0 * w / sum)), shares);

            // Step 2 continues the tick count at shares[0] + 1 instead of starting again at 1.
            var expected = new[] { "queue-e::update|[1/2] Step 1..." }
                .Concat(Enumerable.Range(1, shares[0]).Select(n => $"queue-e::log|Running for {n} second(s)"))
                .Append("queue-e::update|[2/2] Step 2...")
                .Concat(Enumerable.Range(shares[0] + 1, shares[1]).Select(n => $"queue-e::log|Running for {n} second(s)"));
            Assert.Equal(expected, lines.Skip(4));
        }
    }
}
