/*
 * Tracks which source files each loaded assembly's pdb lists and matches requested source paths
 * against them. A single lazily created instance subscribes to AppDomain assembly-load events and,
 * when built, enumerates every assembly already loaded. Each enumeration stores in allLoadedFiles
 * an entry for the assembly, with its pdb and dll as paths or bytes, and its source paths grouped
 * by bare file name. Windows pdbs are read through the native symbol API and portable pdbs through
 * an in-memory reader. Callers register callbacks for a requested file, which run when a newly
 * loaded assembly lists a matching path, and GetAssembliesFromFileName answers the same question
 * for assemblies already recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Reflection;
using ZalviTro.PdbWrapper;
using static ZalviTro.PdbWrapper.WinAPI;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using static ZalviTro.Exceptions;
using ZalviTro.Processor;
using Augs = ZalviTro.Augs;
using Solleto.DiaSymReader;

namespace ZalviTro.Services.Instrumentation
{
    class AssemblyWrapper
    {

        /**
         *  Singleton implementation 
         *  Reason for using a singleton:
         *      Because the inner implementation returns a result that is dependent on previous functions
         */

        private static AssemblyWrapper instance;
        /// <summary>
        /// Each enumeration creates a new AssemblyToPdb key, and that class does not override
        /// Equals, so keys compare by reference and Add never collides. Access is guarded by
        /// locking this dictionary itself.
        /// </summary>
        private Dictionary<AssemblyToPdb, AssemblyWrapper.FileNameToFullFileNames> allLoadedFiles;

        public static void Init()
        {
            // Forces creation, so the load handler is attached and existing assemblies are
            // enumerated before any other call.
            AssemblyWrapper.Instance();
        }

        public static void Destruct()
        {
            // The old instance's AssemblyLoad handler is detached; a later Instance() call
            // subscribes its own.
            if (instance != null)
                AppDomain.CurrentDomain.AssemblyLoad -= instance.MyAssemblyLoadEventHandler;
            // The next Instance() call builds a new wrapper that re-enumerates all loaded
            // assemblies. Registrations and recorded files from the old instance are not carried
            // over.
            instance = null;
        }

        /// <summary>
        /// Creates the instance on first call. Because the constructor enumerates every loaded
        /// assembly, that first call can be slow.
        /// </summary>
        public static AssemblyWrapper Instance()
        {
            if (instance == null)
            {
                instance = new AssemblyWrapper();
            }
            return instance;
        }


        /// <summary>
        /// Invoked with no arguments when a requested file appears, and its return value is
        /// ignored. It is also the key in pendingFiles.
        /// </summary>
        public delegate Boolean NewModuleCallback();

        /// <summary>
        /// Maps a bare name such as "Foo.cs" to every full path with that name within one assembly.
        /// Keys use the default case-sensitive comparer.
        /// </summary>
        private class FileNameToFullFileNames : Dictionary<string, List<string>>
        {

        }

        private AssemblyWrapper()
        {

            this.allLoadedFiles = new Dictionary<AssemblyToPdb, FileNameToFullFileNames>();
            // Must exist before the handler is attached, because the handler reads it.
            this.pendingFiles = new Dictionary<NewModuleCallback, NotificationKey>();
            // Attached before the loop, so assemblies that load while existing ones are being
            // enumerated are still handled.
            AppDomain.CurrentDomain.AssemblyLoad += new AssemblyLoadEventHandler(this.MyAssemblyLoadEventHandler);

            /*
             * Load all existing assemblies from disk.
             */
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Per-assembly try, so one unreadable assembly or pdb does not stop the rest. Such
                // failures are only logged at debug level.
                try
                {
                    this.EnumerateFilesInAssembly(assembly);
                }
                catch(Exception ex) {
                    RookLogger.Instance().Debug("Failed to parse " + assembly + " : " + ex);
                }
            }
        }



        /*
         * Loads an in-memory assembly together with its pdb, enumerates the source files in it
         * and notifies the pending augs whose files are found.
         */
        public static void LoadAssembly(Assembly a, byte[] pdb, byte[] assembly)
        {
            // A Windows pdb is written with its dll to uniquely named temp files because the
            // native symbol API reads from a path. A portable pdb is parsed straight from the byte
            // arrays. Both branches call Instance(), so this works even if Init was not called.
            if (!Utils.IsPortablePdb(pdb))
            {
                RookLogger.Instance().Info("Loading .NET Framework assmebly: " + a.FullName);

                var tmpFileNamePdb = Path.GetTempPath() + Guid.NewGuid().ToString() + "-solleto.pdb";
                File.WriteAllBytes(tmpFileNamePdb, pdb);

                var tmpFileNameAssembly = Path.GetTempPath() + Guid.NewGuid().ToString() + "-solleto.dll";
                File.WriteAllBytes(tmpFileNameAssembly, assembly);

                // Supplying both paths makes EnumerateFilesInAssembly skip its own pdb lookup. The
                // recorded entry keeps these temp paths, and later buffer reads come from them.
                var newfiles = Instance().EnumerateFilesInAssembly(a, tmpFileNamePdb, tmpFileNameAssembly);
                // The raw bytes are passed so hash checks read the same pdb and dll that were just
                // enumerated.
                Instance().InvokePendingAugsOnNewFiles(newfiles, assembly, pdb);
            }
            else
            {
                RookLogger.Instance().Info("Loading .NET Core assmebly: " + a.FullName);
                var newfiles = Instance().PortablePDBEnumerateFilesInMemoryAssembly(a, pdb, assembly);
                Instance().InvokePendingAugsOnNewFiles(newfiles, assembly, pdb);
            }
        }

        /// <summary>
        /// The request behind one callback: the file name as given, the aug id used for removal,
        /// optional hashes used only for path suggestions, and the aug that receives warnings.
        /// </summary>
        internal struct NotificationKey
        {
            public string filename;
            public string augId;
            public HashCheckImpl.HashInfo? hashInfo;
            public ZalviTro.Augs.Aug aug;

            public NotificationKey(string filename, string augId, Nullable<HashCheckImpl.HashInfo> hashInfo, ZalviTro.Augs.Aug aug)
            {
                this.filename = filename;
                this.augId = augId;
                this.hashInfo = hashInfo;
                this.aug = aug;
            }
        }

        private Dictionary<NewModuleCallback, NotificationKey> pendingFiles;
        public void RegisterForNotification(string filename, string augId, NewModuleCallback callback, HashCheckImpl.HashInfo? hashInfo, ZalviTro.Augs.Aug aug)
        {
            lock (this.pendingFiles)
            {
                // Dictionary.Add throws ArgumentException if an equal delegate (same target and
                // method) is already registered.
                this.pendingFiles.Add(callback, new NotificationKey(filename, augId, hashInfo, aug));
            }
        }

        /// <summary>
        /// Removes only the first entry whose augId matches and returns true, or returns false when
        /// none matches.
        /// </summary>
        public Boolean RemoveNotificationByAugId(string augId)
        {
            lock (this.pendingFiles)
            {
                var pendingFilesCopy = new Dictionary<NewModuleCallback, NotificationKey>(this.pendingFiles);
                foreach (var item in pendingFilesCopy)
                {
                    if (item.Value.augId == augId)
                    {
                        this.pendingFiles.Remove(item.Key);
                        return true;
                    }
                }

            }
            return false;
        }

        /*
         * Event handler handling each new assembly loaded.
         * This function first parses the pdb for the given assembly and return all the modules in the pdb.
         * It then iterates over the pending list and checks whether any of the files requested has been loaded.
         * For each found match a Signal would be sent back.
         */
        private void MyAssemblyLoadEventHandler(object sender, AssemblyLoadEventArgs args)
        {
            RookLogger.Instance().Debug("New assembly loaded: " + args.LoadedAssembly);
            try
            {
                // Read all the files from the available files
                var newfiles = this.EnumerateFilesInAssembly(args.LoadedAssembly);
                // Both buffers stay null when no pdb path is found or reading fails. Matching
                // still runs, and any failure this causes in the hash check is caught and logged
                // there.
                var assemblyBuffer = default(Byte[]);
                var pdbBuffer = default(Byte[]);

                // Looked up again, because EnumerateFilesInAssembly does not return the path it
                // used.
                var pdbPath = this.FindPdbFile(args.LoadedAssembly);
                if (pdbPath != null)
                {
                    var assemblyPath = args.LoadedAssembly.Location;
                    try
                    {
                        assemblyBuffer = File.ReadAllBytes(assemblyPath);
                        pdbBuffer = File.ReadAllBytes(pdbPath);
                    }
                    catch
                    {
                        // We might get exception if the assembly doesn't exist anymore, and we don't mind it if it happens.
                        assemblyBuffer = null;
                        pdbBuffer = null;
                        RookLogger.Instance().Debug("Failed to read assembly files: " + args.LoadedAssembly);
                    }
                }
                else
                {
                    RookLogger.Instance().Debug("Pdb path is not available: " + args.LoadedAssembly);
                }
                
                // A null file list, meaning no pdb was found, makes this return at once.
                this.InvokePendingAugsOnNewFiles(newfiles, assemblyBuffer, pdbBuffer);
            }
            catch (Exception e)
            {
                // Dynamic assemblies have no file on disk, so their failures are not logged.
                if (!args.LoadedAssembly.IsDynamic) { 
                    RookLogger.Instance().Debug("Failed to handle new assembly: " + args.LoadedAssembly + " : " + e);
                }
            }
            return;
        }

        /// <summary>
        /// Tries every registered request against every new file, so one callback can run several
        /// times if several new files match. Entries are not removed after they fire. Callbacks run
        /// while the lock is held; the lock is reentrant, so a callback on this thread may change
        /// pendingFiles, and iterating a copy keeps the loop valid.
        /// </summary>
        private void InvokePendingAugsOnNewFiles(List<String> newFiles, byte[] dllBuffer, byte[] pdbBuffer)
        {
            if (newFiles == null)
            {
                return; 
            }

            lock (this.pendingFiles)
            {
                var tempPendingFiles = new Dictionary<NewModuleCallback, AssemblyWrapper.NotificationKey>(this.pendingFiles);
                foreach (var pendingFile in tempPendingFiles)
                {
                    // Convert all \ in the path to /
                    var formattedFileName = pendingFile.Value.filename.Replace('\\', '/');

                    foreach (var i in newFiles)
                    {
                        // The raw requested name is passed for the suggestion message, and the
                        // slash-normalized one for matching.
                        if (this.CheckIfAssemblyMatchesAndSuggestOtherwise(pendingFile.Value.aug, i, pendingFile.Value.filename, formattedFileName, pendingFile.Value.hashInfo, dllBuffer, pdbBuffer))
                        {
                            pendingFile.Key.Invoke();
                        }
                    }
                }
            }
        }

        /// Assemblies shadow copied by ASP.NET are not located next to their pdb - this function tries to find the original pdb location
        private String tryToGetRealPdbFilePath(String pdbFileName, Assembly a)
        {
            if (pdbFileName.Contains("Temporary ASP.NET Files"))
            {
                String aspNetIniFilePath = Path.Combine(Path.GetDirectoryName(a.Location),
                                                        "__AssemblyInfo__.ini");
                if (File.Exists(aspNetIniFilePath))
                {
                    String aspNetIniFileContent = File
                                                 .ReadAllText(aspNetIniFilePath,
                                                              Encoding.Unicode)
                                                 .ToLower();

                    String findStr = "file:";
                    int index = aspNetIniFileContent.IndexOf(findStr);
                    if (index != -1)
                    {
                        aspNetIniFileContent = aspNetIniFileContent.Substring(index + findStr.Length);
                        index = aspNetIniFileContent.IndexOf(':');
                        // index > 0 guarantees a character before ':' so the drive letter is kept.
                        if (index != -1 && index > 0)
                        {
                            aspNetIniFileContent = aspNetIniFileContent.Substring(index - 1);
                            index = aspNetIniFileContent.IndexOf(".dll");

                            if (index != -1)
                            {
                                aspNetIniFileContent = aspNetIniFileContent.Substring(0, index);
                                pdbFileName = Path.Combine(Path.GetDirectoryName(aspNetIniFileContent),
                                                           Path.GetFileName(pdbFileName));

                                if (File.Exists(pdbFileName))
                                    return pdbFileName;
                            }
                        }
                    }
                }
            }
            // Also reached when the path is not under "Temporary ASP.NET Files", so every miss
            // yields null.
            return null;
        }

        /// Find pdb file according to given assembly
        private String FindPdbFile(Assembly a)
        {
            // Get PDB path for current assembly
            var pdbFileName = MethodWrapper.GetPdbPathFromAssembly(a);
            // An empty string means the assembly has no recorded pdb path.
            if (pdbFileName.Equals(""))
            {
                RookLogger.Instance().Debug("Location for assembly: " + a + " Is not available on disk");
                return null;
            }

            RookLogger.Instance().Debug("Parsing pdb in path : " + pdbFileName);

            if (!File.Exists(pdbFileName))
            {
                pdbFileName = this.tryToGetRealPdbFilePath(pdbFileName, a);
                if (pdbFileName == null)
                {
                    // No Pdb treating as part of the framework.
                    return null;
                }
            }

            return pdbFileName;
        }

        /// <summary>
        /// With no pdbPath, the pdb is found from the assembly and a.Location is used as the dll.
        /// LoadAssembly supplies both paths instead. Returns null when no pdb exists, warning only
        /// for names not starting with "System.". Otherwise the paths are recorded,
        /// slash-normalized, in allLoadedFiles and returned.
        /// </summary>
        private List<String> EnumerateFilesInAssembly(Assembly a, String pdbPath = null, String assemblyPath = null)
        {
            if (pdbPath == null)
            {
                pdbPath = this.FindPdbFile(a);
                if (pdbPath == null)
                {
                    if (!a.ToString().StartsWith("System."))
                    {
                        RookLogger.Instance().Warning("Could not enumerate files in assembly: " + a + " No pdb found");
                    }
                    return null;
                }
                assemblyPath = a.Location;
            }

            if (!Utils.IsPortablePdb(pdbPath))
            {
                // Native symbol API is used for Windows pdb files.
                // Init symbol loading parameters
                WinAPI.SetSymbolsDebugOptions();

                //Get Process handle
                var processHandle = Win32.GetCurrentProcess();

                //Init Symbol Wrapper
                using (var initialized = new SymInitializeWrapper(processHandle))
                {
                    // The module base of the loaded assembly and the pdb size identify the module
                    // the symbols are loaded for. SymEnumSourceFiles must run while both using
                    // blocks are active.
                    var ModBase = Utils.GetModuleBaseAddress(a);
                    var size = (UInt32)new FileInfo(pdbPath).Length;

                    using (var pdb = new AutoSymbol(processHandle, pdbPath, ModBase, size))
                    {
                        var allFiles = new List<string>();

                        // The callback returns true even when a name cannot be read, so one bad
                        // entry does not end the enumeration.
                        EnumSourceFilesCallback enumSourceFilesCallback = (ref SOURCEFILE sourceFile, IntPtr context) =>
                        {
                            //Get file path from pointer
                            //path is in ansi
                            try
                            {
                                var pFileName = Marshal.PtrToStringAnsi(sourceFile.FileName);
                                RookLogger.Instance().Debug("Found new file: " + pFileName);

                                // Convert all \ in the path to /
                                allFiles.Add(pFileName.Replace('\\', '/'));
                                return true;
                            }
                            catch
                            {
                                return true;
                            }
                        };

                        // On failure ThrowWindowsError runs before anything is recorded.
                        bool success = Win32.SymEnumSourceFiles(processHandle, pdb.ModBase, 0, enumSourceFilesCallback, IntPtr.Zero);
                        if (!success)
                        {
                            Utils.ThrowWindowsError();
                        }
                        lock (this.allLoadedFiles)
                        {
                            // Recorded with paths, so the buffers are re-read from disk whenever
                            // they are requested later.
                            this.allLoadedFiles.Add(new AssemblyToPdb(a, pdbPath, assemblyPath), this.GroupByFileName(allFiles));
                        }
                        return allFiles;
                    }
                }
            }
            else
            {
                try
                {
                    // A portable pdb on disk is read into memory and handled like an in-memory
                    // one, so the recorded entry holds buffers rather than paths. Read errors
                    // propagate to the caller.
                    var assemblyBuffer = File.ReadAllBytes(assemblyPath);
                    var pdbBuffer = File.ReadAllBytes(pdbPath);
                    return this.PortablePDBEnumerateFilesInMemoryAssembly(a, pdbBuffer, assemblyBuffer);
                }
                catch
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Example: ["/a/Foo.cs", "/b/Foo.cs", "/a/Bar.cs"] becomes {"Foo.cs": ["/a/Foo.cs",
        /// "/b/Foo.cs"], "Bar.cs": ["/a/Bar.cs"]}.
        /// </summary>
        private FileNameToFullFileNames GroupByFileName(List<String> fullFileNames)
        {
            var result = new FileNameToFullFileNames();

            foreach (var fullFileName in fullFileNames)
            {
                var fileName = Path.GetFileName(fullFileName);
                if (result.ContainsKey(fileName))
                {
                    result[fileName].Add(fullFileName);
                }
                else
                {
                    result.Add(fileName, new List<string>() { fullFileName });
                }
            }

            return result;
        }

        /// <summary>
        /// Used both for in-memory .NET Core assemblies and for portable pdbs read from disk. The
        /// document names are taken as stored in the pdb and converted to forward slashes.
        /// </summary>
        private List<String> PortablePDBEnumerateFilesInMemoryAssembly(Assembly a, Byte[] pdb, Byte[] assembly)
        {
            var isPortablePdb = Utils.IsPortablePdb(pdb);
            if (!isPortablePdb)
            {
                throw new Exception("The given pdb format is not valid - only portable pdb is supported");
            }

            var baseReader = HashCheckImpl.CreateReader(new MemoryStream(pdb), new MemoryStream(assembly), isPortablePdb);
            var documents = baseReader.GetDocuments();

            List<String> fileNames = new List<string>();
            foreach (var item in documents)
            {
                var filename = item.GetName();
                RookLogger.Instance().Debug("Found new file: " + filename);
                fileNames.Add(filename.Replace('\\', '/'));
            }

            lock (this.allLoadedFiles)
            {
                this.allLoadedFiles.Add(new AssemblyToPdb(a, pdb, assembly), this.GroupByFileName(fileNames));
            }

            return fileNames;
        }

        /// <summary>
        /// Logs a warning when DebuggableAttribute is present without the DisableOptimizations
        /// flag. If the attribute is absent, indexing [0] on the empty array throws, and the catch
        /// logs it as unreadable.
        /// </summary>
        public void CheckIfAssemblyIsOptimized(Assembly asm)
        {
            try
            {
                var debuggableAttr = asm.GetCustomAttributes(typeof(DebuggableAttribute), false)[0] as DebuggableAttribute;
                if (debuggableAttr != null && ((debuggableAttr.DebuggingFlags & DebuggableAttribute.DebuggingModes.DisableOptimizations) == 0))
                {
                    RookLogger.SafeLog(RookLogger.Verbosity.WARNING, "Project is optimized: " + asm.CodeBase, null);
                }
            } catch(Exception e)
            {
                RookLogger.SafeLog(RookLogger.Verbosity.WARNING, "Could not read debuggable attribute", e);
            }
        }

        /// <summary>
        /// Returns true only when the bare names match ignoring case and the found path ends with
        /// the requested path at a folder boundary. That suffix check is case-sensitive.
        /// </summary>
        private Boolean CheckIfAssemblyMatchesAndSuggestOtherwise(
            ZalviTro.Augs.Aug aug, string filePath, string filename, 
            string formattedFileName, HashCheckImpl.HashInfo? hashInfo, byte[] dllBuffer, byte[] pdbBuffer)
        {
            var isSameFileName = Path.GetFileName(filePath).ToLower().Equals(Path.GetFileName(formattedFileName).ToLower());
            if (!isSameFileName)
            {
                return false;
            }

            // Example: found "/src/app/Foo.cs" ends with requested "app/Foo.cs" at a folder
            // boundary, so it counts as an exact match; "/src/myapp/Foo.cs" does not. When only
            // the name matches, the file is never accepted. At most a path suggestion is sent.
            var hasCompletePath = ("/" + filePath).EndsWith("/" + formattedFileName.TrimStart('/'));
            if (isSameFileName && hasCompletePath)
            {
                return true;
            }
            else
            {
                try
                {
                    // The requested hashes are upper-cased and split on ';', so "ab12;CD34"
                    // becomes ["AB12", "CD34"]. If any of them exactly equals the hash computed
                    // for the found file, the aug is warned with a suggestion to use the found
                    // path.
                    if (hashInfo != null && hashInfo.Value.file_hash != null)
                    {
                        if (isSameFileName)
                        {
                            var hashFromFoundFile = HashCheckImpl.GetFileHashes(aug, filePath, dllBuffer, pdbBuffer);

                            var hashes = hashInfo.Value.file_hash.ToUpper().Split(';');

                            if (hashes.Any( hashFromFoundFile.file_hash.Equals))
                            {
                                aug.SendWarning(new RookError(new RookSourceFilePathSuggestion(filename, filePath)));
                            }
                            else
                            {
                                RookLogger.Instance().Debug("Same file name but different hashes on: " + filePath);
                            }
                        }
                    }
                } catch(Exception ex)
                {
                    // Any failure in hashing or sending is logged as a warning, and the result
                    // stays false.
                    RookLogger.SafeLog(RookLogger.Verbosity.WARNING, "Failed to match file hash: " + ex, ex);
                }

                return false;
            }
        }

        /// <summary>
        /// One match: the recorded assembly entry and the full source path within it.
        /// </summary>
        public struct AssemblyToFullName
        {
            public AssemblyToPdb assemblyToPdb;
            public String fullFileName;
        }

        /// <summary>
        /// Works in two modes. With paths, the bytes are re-read from disk on each Get call; with
        /// buffers, the bytes are held in memory. GetPdbPath throws in the in-memory mode.
        /// </summary>
        internal class AssemblyToPdb
        {
            public AssemblyToPdb(Assembly a, String pdbPath, String dllPath)
            {
                this.assembly = a;
                this.inMemoryAssembly = false;
                this.pdbPath = pdbPath;
                this.dllPath = dllPath;
                this.pdbBuffer = default(Byte[]);
                this.dllBuffer = default(Byte[]);
            }

            public AssemblyToPdb(Assembly a, Byte[] pdbBuffer, Byte[] dllBuffer)
            {
                this.assembly = a;
                this.inMemoryAssembly = true;
                this.pdbBuffer = pdbBuffer;
                this.dllBuffer = dllBuffer;
                this.pdbPath = default(String);
                this.dllPath = default(String);
            }

            public Byte[] GetPdbBuffer()
            {
                if (this.inMemoryAssembly)
                {
                    return pdbBuffer;
                }
                else
                {
                    // Reads on every call, so the file must still exist, and IO exceptions
                    // propagate.
                    return File.ReadAllBytes(this.pdbPath);
                }
            }

            public Byte[] GetDllBuffer()
            {
                if (this.inMemoryAssembly)
                {
                    return dllBuffer;
                }
                else
                {
                    return File.ReadAllBytes(this.dllPath);
                }
            }

            public String GetPdbPath()
            {
                if (this.inMemoryAssembly)
                {
                    throw new Exception("In memeory assembly is not supported");
                }
                return this.pdbPath;
            }

            public Assembly assembly { get; set; }
            private String pdbPath { get; set; }
            private String dllPath { get; set; }
            private Boolean inMemoryAssembly { get; set; }
            private Byte[] pdbBuffer { get; set; }
            private Byte[] dllBuffer { get; set; }
        };

        /// Get All Files and full file names that ends with the given string
        public List<AssemblyToFullName> GetAssembliesFromFileName(String filename, ZalviTro.Augs.Aug aug, HashCheckImpl.HashInfo? hashInfo)
        {
            var files = new List<AssemblyToFullName>();

            var formattedFileName = filename.Replace('\\', '/');
            var formattedFileNameWithoutPath = Path.GetFileName(formattedFileName);

            // Only buckets with the same bare name, matched by case-sensitive key, are checked,
            // and each candidate goes through the same matcher, which may also send path
            // suggestions. For path-based entries, both files are read for every candidate while
            // the lock is held.
            lock (this.allLoadedFiles)
            {
                foreach (var item in this.allLoadedFiles)
                {
                    if (item.Value.ContainsKey(formattedFileNameWithoutPath))
                    {
                        foreach (var fullFileName in item.Value[formattedFileNameWithoutPath])
                        {
                            if (this.CheckIfAssemblyMatchesAndSuggestOtherwise(aug, fullFileName, filename, formattedFileName, hashInfo, item.Key.GetDllBuffer(), item.Key.GetPdbBuffer()))
                            {
                                files.Add(new AssemblyToFullName() {  assemblyToPdb  = item.Key, fullFileName = fullFileName});
                            }
                           
                        }
                    }
                }
            }

            return files;
        }
    }
}
