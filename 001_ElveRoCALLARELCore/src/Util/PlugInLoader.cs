using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using ElveRo.CALLAREL.Core.Interfaces.Loader;
using ElveRo.CALLAREL.Core.Interfaces.Logging;

namespace ElveRo.CALLAREL.Core.Util
{
    /// <summary>
    /// Creates one object of every public class of type T found in the assemblies of the program's folder.
    /// </summary>
    public class PlugInLoader
    {
        private readonly ILoader loader;
        private readonly ILogSource logSource;

        public PlugInLoader(ILoader loader, ILogSource logSource)
        {
            this.loader = loader;
            this.logSource = logSource;
        }

        public List<T> FindAndInstantiate<T>()
        {
            List<T> found = new List<T>();
            List<string> files = new List<string>(Directory.GetFiles(Environment.AppPath, "*.dll"));
            files.AddRange(Directory.GetFiles(Environment.AppPath, "*.exe"));
            files.Sort(StringComparer.Ordinal);
            foreach (string file in files)
            {
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetExportedTypes();
                }
                catch (Exception ex)
                {
                    Log(LogMessageType.Debug, "PlugInLoader, skipping '{0}': {1}", file, ex.Message);
                    continue;
                }
                foreach (Type type in types)
                {
                    if (type.IsAbstract || !typeof(T).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
                        continue;
                    try
                    {
                        found.Add((T)Activator.CreateInstance(type));
                        Log(LogMessageType.Debug, "PlugInLoader, created '{0}' from '{1}'", type.FullName, file);
                    }
                    catch (Exception ex)
                    {
                        Log(LogMessageType.Error, "PlugInLoader, can't create '{0}': {1}", type.FullName, ex.Message);
                    }
                }
            }
            return found;
        }

        private void Log(LogMessageType type, string fmt, params object[] args)
        {
            if (loader != null && loader.Logger != null)
                loader.Logger.Log(logSource, type, fmt, args);
        }
    }
}
