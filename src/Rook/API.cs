/*
 * Public entry points that start the agent once, either directly or through a disposable starter
 * for short-lived hosts, and that hand debug symbols to it. Start wraps StartWithExceptions and,
 * unless opts.throw_errors is set, turns a failure into a console line. StartWithExceptions loads
 * the embedded assemblies and hooks an AssemblyResolve handler before it calls
 * ZalviTro.Singleton.start. LoadAssembly checks the header bytes of both buffers before passing
 * them on, and only logs failures. LambdaStarter starts the agent in its constructor and flushes
 * pending output when it is disposed.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Rook
{
    public class API
    {
        /// <summary>
        /// Uses default RookOptions through Start(RookOptions), so failures follow that overload's
        /// throw_errors rule.
        /// </summary>
        public static void Start()
        {
            Start(new RookOptions());
        }

        public static LambdaStarter StartLambda()
        {
            return StartLambda(new RookOptions());
        }

        /// <summary>
        /// flushTimeout is kept by the returned starter and passed to Flush or FlushAsync when it
        /// is disposed.
        /// </summary>
        public static LambdaStarter StartLambda(TimeSpan flushTimeout)
        {
            return StartLambda(new RookOptions(), flushTimeout);
        }

        /// <summary>
        /// Every failure, including a buffer rejected by the header checks, is caught and logged
        /// rather than rethrown. It is also echoed to the console when SOLLETO_DEBUG holds one of
        /// Consts.TRUE_VALUES.
        /// </summary>
        public static void LoadAssembly(Assembly a, byte[] pdb, byte[] assembly)
        {
            try {
                if (!isPdbFile(pdb)) {
                    throw new Exception("The given pdb buffer is not valid");
                }
                if (!isDotNetFile(assembly)) {
                    throw new Exception("The given assembly buffer is not valid");
                }
                ZalviTro.Singleton.LoadAssembly(a, pdb, assembly);
            } catch (Exception e) {
                ZalviTro.RookLogger.Instance().Error("Failed to load assembly : " + e);
                var dbgEnv = Environment.GetEnvironmentVariable("SOLLETO_DEBUG");
                if (dbgEnv != null && ZalviTro.Consts.TRUE_VALUES.Contains(dbgEnv)) {
                    Console.WriteLine("[SOLLETO] Failed to load assembly : " + e);
                }
            }
        }

        /// <summary>
        /// Compares only the first four bytes. The portable signature is tried first; if any of its
        /// bytes differs, the assignment (mem.Position = 0) == 0 rewinds the stream and always
        /// evaluates true, and the first four bytes of the traditional signature are compared.
        /// Short-circuiting stops reading at the first mismatch, and an empty buffer makes ReadByte
        /// return -1, which yields false.
        /// </summary>
        private static bool isPdbFile(byte[] pdb)
        {
            // https://github.com/dotnet/roslyn/blob/master/docs/wiki/Portable-PDB-Format.md
            using (var mem = new MemoryStream(pdb))
            {
                    // 'BSJB'                 (BSJB_SIGNATURE) for the portable PDB format
                if ((mem.ReadByte() == 0x42 &&
                     mem.ReadByte() == 0x53 &&
                     mem.ReadByte() == 0x4A &&
                     mem.ReadByte() == 0x42) ||
                    // 'Microsoft C/C++ MSF 7.00\r\n\x1ADS\0\0\0' (MSFC_SIGNATURE) for traditional PDB format
                    (mem.Position = 0) == 0 &&
                    (mem.ReadByte() == 0x4D &&
                     mem.ReadByte() == 0x69 &&
                     mem.ReadByte() == 0x63 &&
                     mem.ReadByte() == 0x72 )) 
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the two-byte MZ header is compared, so any buffer that begins with MZ passes. A
        /// buffer shorter than two bytes reads -1 and fails.
        /// </summary>
        private static bool isDotNetFile(byte[] assembly)
        {
            using (var mem = new MemoryStream(assembly))
            {
                    // 'MZ'                   (COFFMAGIC) for normal PE files
                if (mem.ReadByte() == 0x4D &&
                    mem.ReadByte() == 0x5A)
                {
                    return true;
                }
            }
    
            return false;
        }

        public static void Start(RookOptions opts)
        {
            try
            {
                StartWithExceptions(opts);
            }
            catch (Exception e)
            {
                // throw; rethrows with the original stack. Otherwise only the exception message,
                // not its stack, reaches the console.
                if (opts.throw_errors)
                {
                    throw;
                }
                Console.WriteLine("[Solleto] Failed to start agent: " + e.Message);
            }
        }

        /// <summary>
        /// Uses a default flush timeout of two seconds; false routes startup through Start, so
        /// errors are printed rather than thrown unless throw_errors is set.
        /// </summary>
        public static LambdaStarter StartLambda(RookOptions opts) {
            return new LambdaStarter(opts, TimeSpan.FromSeconds(2), false);
        }

        public static LambdaStarter StartLambda(RookOptions opts, TimeSpan flushTimeout) {
            return new LambdaStarter(opts, flushTimeout, false);
        }

        /// <summary>
        /// Guarded by IsInitialized, so later calls do nothing once the singleton reports it is
        /// initialized. The embedded assemblies and the resolve handler are set up before start, so
        /// assembly resolution during start can already fall back to them.
        /// </summary>
        public static void StartWithExceptions(RookOptions opts)
        {
            if (!ZalviTro.Singleton.IsInitialized())
            {
                EmbeddedAssembly.LoadAll();
                AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

                ZalviTro.Singleton.start(opts);
            }
        }
        
        public static LambdaStarter StartLambdaWithExceptions(RookOptions opts) {
            return new LambdaStarter(opts, TimeSpan.FromSeconds(2), true);
        }

        public static LambdaStarter StartLambdaWithExceptions(RookOptions opts, TimeSpan flushTimeout) {
            return new LambdaStarter(opts, flushTimeout, true);
        }

        /// <summary>
        /// Returns whatever EmbeddedAssembly.Get yields for the requested full name; the runtime
        /// treats a null return as unresolved.
        /// </summary>
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            ZalviTro.RookLogger.Instance().Debug("Resolving assembly: " + args.Name);
            return EmbeddedAssembly.Get(args.Name);
        }
    }
    
    /// <summary>
    /// Creating one starts the agent at most once per process through the static started flag.
    /// Every instance, whether or not it started the agent, flushes on disposal with its own
    /// timeout.
    /// </summary>
    public class LambdaStarter : IDisposable, IAsyncDisposable {
        private TimeSpan _flushTimeout;
        /// <summary>
        /// Set before the start call, so a start that throws is not attempted again by later
        /// starters.
        /// </summary>
        private static bool started = false;

        public LambdaStarter(RookOptions opts, TimeSpan flushTimeout, bool withExceptions) {
            _flushTimeout = flushTimeout;
            if (!started) {
                started = true;
                if (withExceptions) {
                    API.StartWithExceptions(opts);
                } else {
                    API.Start(opts);
                }
            }
        }

        public void Dispose() {
            ZalviTro.Singleton.Flush(_flushTimeout);
        }

        public async ValueTask DisposeAsync() {
            await ZalviTro.Singleton.FlushAsync(_flushTimeout);
        }
    }
}
