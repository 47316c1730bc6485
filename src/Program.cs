/*
 * Simulates a long-running solver by sleeping and writing progress lines, mostly prefixed
 * "queue-e::level|", to standard output. The first argument sets the mode, the second sets the
 * target seconds and a third switches paths. With at most two arguments it runs four fixed stages.
 * In the default ERROR mode it throws during the third stage. With a third argument it instead
 * runs that many steps, sharing the seconds among them by random weights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace SolverDummy
{
    class Program
    {
        static void Main(string[] args)
        {
            // With no arguments these defaults apply, so the run throws in stage 3 after about 13
            // seconds.
            int seconds = 30;
            string mode = "ERROR";
            if (args.Length > 0)
            {
                // Uppercasing makes "error" match too; any other value lets all four stages
                // finish.
                mode = args[0].ToUpper();
            }
            if (args.Length > 1)
            {
                seconds = Convert.ToInt32(args[1]);
            }
            // A third argument, the step count, selects the random-step path instead.
            if (args.Length <= 2)
            {
                Console.WriteLine("queue-e::debug|Starting dummy solver...");
                // Stages 1, 2 and 4 run stageSeconds one-second ticks each and stage 3 runs twice
                // that, so the total is 5 × stageSeconds, never less than seconds. For example, 30
                // gives 6 and 12 ticks (30 s), while 7 gives 2 and 4 ticks (10 s).
                double stageSeconds = Math.Ceiling(seconds / 5.0);
                // Never reset between stages, so the logged second counts keep rising across all
                // four stages.
                int count_k = 1;
                Console.WriteLine("queue-e::update|[1/4]Reading input...");
                for (int i = 0; i < stageSeconds; i++)
                {
                    Thread.Sleep(1000);
                    Console.WriteLine($"queue-e::log|Running for {count_k} second(s)");
                    count_k++;
                }
                Console.WriteLine("queue-e::warn|Reading input took too long.");
                Console.WriteLine("Lorem ipsum between steps");
                Console.WriteLine("queue-e::update|[2/4]Parsing input...");

                for (int i = 0; i < stageSeconds; i++)
                {
                    Thread.Sleep(1000);
                    Console.WriteLine($"queue-e::log|Running for {count_k} second(s)");
                    count_k++;
                }
                Console.WriteLine("Lorem ipsum between steps");
                Console.WriteLine("queue-e::error|Input doesn't contain any definition for Client");
                Console.WriteLine("queue-e::update|[3/4]Optimizing...");
                for (int i = 0; i < stageSeconds*2; i++)
                {
                    Thread.Sleep(1000);
                    // Fires after the first sleep of stage 3, before its first log line; if
                    // seconds is zero or negative, stageSeconds is 0, this loop never runs, and no
                    // exception is thrown.
                    if (mode == "ERROR")
                    {
                        throw new Exception("Dummy exception to see how it goes");
                    }
                    Console.WriteLine($"queue-e::log|Running for {count_k} second(s)");
                    count_k++;
                }
                Console.WriteLine("queue-e::warn|Optimized with 0.52 gap");
                Console.WriteLine("Lorem ipsum between steps");
                Console.WriteLine("queue-e::update|[4/4]Writing output...");
                for (int i = 0; i < stageSeconds; i++)
                {
                    Thread.Sleep(1000);
                    Console.WriteLine($"queue-e::log|Running for {count_k} second(s)");
                    count_k++;
                }
                Console.WriteLine("queue-e::warn|Output is really big.");
                Console.WriteLine("Lorem ipsum between steps");
                Console.WriteLine("queue-e::debug|Ending dummy solver...");
            }
            else
            {
                var nro_steps = Convert.ToInt32(args[2]);
                var randoms = new List<int>();
                var r = new Random();
                for (int i = 0; i < nro_steps; i++)
                {
                    // Upper bound is exclusive, so each weight is 2–9 and the sum is positive
                    // whenever at least one step is drawn.
                    var next = r.Next(2, 10);
                    randoms.Add(next);
                    // The draws add nro_steps × 0.1 s before any step starts.
                    Thread.Sleep(100);
                }
                Console.WriteLine($"queue-e::log|Randoms: {string.Join(", ", randoms)}");
                int sum = randoms.Sum(x => x);
                // Each weight becomes its rounded share of seconds, e.g. weights 3, 5, 2 with 30 s
                // give 9, 15, 6; rounding can miss the total, as 2, 2, 2 with 10 s gives 3, 3, 3.
                randoms = randoms.Select(weight => Convert.ToInt32(Math.Round((double)weight / sum * seconds))).ToList();
                Console.WriteLine($"queue-e::log|Sum: {sum}");
                Console.WriteLine($"queue-e::log|Seconds: {seconds}");
                Console.WriteLine($"queue-e::log|Randoms: {string.Join(", ", randoms)}");
                int count = 0;
                for (int i = 0; i < randoms.Count; i++)
                {
                    var rr = randoms[i];
                    Console.WriteLine($"queue-e::update|[{i + 1}/{nro_steps}] Step {i + 1}...");
                    // A step rounded to 0 seconds prints its update line but no log lines.
                    for (int k = 0; k < rr; k++)
                    {
                        Thread.Sleep(1000);
                        Console.WriteLine($"queue-e::log|Running for {++count} second(s)");

                    }
                }
            }
        }
    }
}
