/*
 * Preloads every assembly embedded as a manifest resource in the running assembly and lets callers
 * look them up by full name. LoadAll must run before Get can return anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ZalviTro;

internal class EmbeddedAssembly
{
    public EmbeddedAssembly() {}

    private static Dictionary<string, Assembly> dic;

    public static void LoadAll()
    {
        if (dic == null)
            dic = new Dictionary<string, Assembly>();

        var assembly = Assembly.GetExecutingAssembly();
        foreach (var resourceName in assembly.GetManifestResourceNames())
        {
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                    throw new Exception(resourceName + " is not found in Embedded Resources.");

                var data = new byte[(int)stream.Length];
                stream.Read(data, 0, (int)stream.Length);

                try
                {
                    var loaded = Assembly.Load(data);
                    // Entries are keyed by the loaded assembly's full name. A second resource with
                    // the same name, or a second LoadAll call, makes Add throw, and only
                    // BadImageFormatException is caught.
                    dic.Add(loaded.FullName, loaded);
                }
                catch (BadImageFormatException e)
                {
                    // Resources that are not valid assemblies end up here and are skipped.
                    RookLogger.Instance().Debug("Failed to load assembly: " + e.ToString());
                }
            }
        }
    }

    public static Assembly Get(string assemblyFullName)
    {
        if (dic == null || dic.Count == 0)
            return null;

        if (dic.ContainsKey(assemblyFullName))
        {
            RookLogger.Instance().Debug("Assembly resolved: " + assemblyFullName);
            return dic[assemblyFullName];
        }

        return null;
    }
}
