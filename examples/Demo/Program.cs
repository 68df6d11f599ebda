using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Demo
{
    /// <summary>
    /// Starts the SDK against the stand-in controller, then runs Work once a second until Ctrl+C or
    /// until the number of iterations given as the first argument. With --lambda it starts through
    /// StartLambda and flushes the queued messages when the starter is disposed. With --newrelic each
    /// Work call runs inside a span of the New Relic stand-in, so a rule can report trace.dump().
    /// With --load DLL the second iteration loads DLL and its pdb from bytes, hands them to
    /// Rook.API.LoadAssembly, and from then on calls the assembly's first static Run(int).
    /// </summary>
    class Program
    {
        static volatile bool stopping = false;
        static bool newRelic = false;
        static string load = null;
        static MethodInfo loadedRun = null;

        static void Main(string[] args)
        {
            int iterations = args.Length > 0 && !args[0].StartsWith("--") ? int.Parse(args[0]) : int.MaxValue;
            newRelic = Array.IndexOf(args, "--newrelic") >= 0;
            int loadAt = Array.IndexOf(args, "--load");
            load = loadAt >= 0 ? args[loadAt + 1] : null;
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopping = true;
            };

            // Without SOLLETO_CONTROLLER_HOST and SOLLETO_CONTROLLER_PORT the agent connects to the
            // stand-in controller on 127.0.0.1:7486; when they are set, the SDK reads them itself.
            var options = new Rook.RookOptions();
            if (Environment.GetEnvironmentVariable("SOLLETO_CONTROLLER_HOST") == null)
            {
                options.host = "ws://127.0.0.1";
            }
            if (Environment.GetEnvironmentVariable("SOLLETO_CONTROLLER_PORT") == null)
            {
                options.port = 7486;
            }

            if (Array.IndexOf(args, "--lambda") >= 0)
            {
                using (Rook.API.StartLambda(options))
                {
                    Run(iterations);
                }
                Console.WriteLine("[Demo] flushed");
            }
            else
            {
                Rook.API.Start(options);
                Run(iterations);
            }
            Console.WriteLine("[Demo] done");
        }

        static void Run(int iterations)
        {
            for (int i = 1; i <= iterations && !stopping; i++)
            {
                if (i == 2 && load != null)
                {
                    byte[] dll = File.ReadAllBytes(load), pdb = File.ReadAllBytes(Path.ChangeExtension(load, ".pdb"));
                    Assembly assembly = Assembly.Load(dll, pdb);
                    Rook.API.LoadAssembly(assembly, pdb, dll);
                    loadedRun = assembly.GetTypes().Select(t => t.GetMethod("Run", new[] { typeof(int) })).First(m => m != null && m.IsStatic);
                    Console.WriteLine("[Demo] loaded " + assembly.GetName().Name);
                }
                loadedRun?.Invoke(null, new object[] { i });
                if (newRelic)
                {
                    WorkInSpan(i);
                }
                else
                {
                    Work(i);
                }
                Thread.Sleep(1000);
            }
        }

        // Kept apart from Run so that the stand-in agent's assembly loads only with --newrelic.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void WorkInSpan(int i)
        {
            using (NewRelic.Agent.Core.Agent.Instance.StartSpan("Demo.Program", "Work", "/demo/" + i))
            {
                Work(i);
            }
        }

        static int Work(int i)
        {
            string name = "item" + i;
            int square = i * i;
            double half = square / 2.0;
            Console.WriteLine("[Demo] " + name + ": square " + square + ", half " + half);
            return square;
        }
    }
}
