using System;
using System.Threading;

namespace Demo
{
    /// <summary>
    /// Starts the SDK against the stand-in controller, then runs Work once a second until Ctrl+C or
    /// until the number of iterations given as the first argument. With --lambda it starts through
    /// StartLambda and flushes the queued messages when the starter is disposed.
    /// </summary>
    class Program
    {
        static volatile bool stopping = false;

        static void Main(string[] args)
        {
            int iterations = args.Length > 0 && args[0] != "--lambda" ? int.Parse(args[0]) : int.MaxValue;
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
                Work(i);
                Thread.Sleep(1000);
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
