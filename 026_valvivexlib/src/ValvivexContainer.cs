/*
 * The program's service locator. Resolve<T>() finds the class that implements T: first by the type
 * name given in appSettings (key = the full name of T, or "<full name of T>:<name>" for a named
 * resolve), else by scanning the loaded assemblies and the assemblies beside valvivex.lib. A class
 * is created with a constructor taking IValvivexContainer when it has one, else with the
 * parameterless one. The name "singleton" keeps one instance per service for the whole process.
 * LogException traces an error; FailException hands it to the resolved IValvivexExceptionResolver
 * and only traces it when none can be had. Neither of them throws.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace valvivex.lib
{
    public class ValvivexContainer : IValvivexContainer, IDisposable
    {
        const string SingletonName = "singleton";

        static readonly ConcurrentDictionary<Type, Type> scanned = new ConcurrentDictionary<Type, Type>();
        static readonly ConcurrentDictionary<Type, object> singletons = new ConcurrentDictionary<Type, object>();
        static readonly object scanLock = new object();
        static bool besideLoaded;

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T), null);
        }

        public T Resolve<T>(string name)
        {
            return (T)Resolve(typeof(T), name);
        }

        object Resolve(Type service, string name)
        {
            if (name == SingletonName)
                return singletons.GetOrAdd(service, s => Create(s, FindImplementation(s, name)));
            return Create(service, FindImplementation(service, name));
        }

        object Create(Type service, Type implementation)
        {
            var withContainer = implementation.GetConstructor(new[] { typeof(IValvivexContainer) });
            if (withContainer != null)
                return withContainer.Invoke(new object[] { this });
            return Activator.CreateInstance(implementation);
        }

        /// <summary>
        /// The implementation named in appSettings, else the first one the scan finds.
        /// </summary>
        static Type FindImplementation(Type service, string name)
        {
            string setting = null;
            if (!string.IsNullOrEmpty(name))
                setting = ConfigurationManager.AppSettings[service.FullName + ":" + name];
            if (string.IsNullOrWhiteSpace(setting))
                setting = ConfigurationManager.AppSettings[service.FullName];
            if (!string.IsNullOrWhiteSpace(setting))
            {
                var configured = FindTypeByName(setting.Trim());
                if (configured == null)
                    throw new TypeLoadException(string.Format("Type '{0}' configured for '{1}' was not found.", setting, service.FullName));
                if (!service.IsAssignableFrom(configured))
                    throw new InvalidCastException(string.Format("Type '{0}' configured for '{1}' does not implement it.", configured.FullName, service.FullName));
                return configured;
            }
            var found = scanned.GetOrAdd(service, Scan);
            if (found == null)
            {
                scanned.TryRemove(service, out found);
                throw new InvalidOperationException(string.Format("No implementation of '{0}' was found.", service.FullName));
            }
            return found;
        }

        static Type FindTypeByName(string typeName)
        {
            var type = Type.GetType(typeName, false);
            if (type != null)
                return type;
            foreach (var assembly in Candidates())
            {
                type = assembly.GetType(typeName, false);
                if (type != null)
                    return type;
            }
            return Candidates().SelectMany(LoadableTypes).FirstOrDefault(t => t.Name == typeName);
        }

        static Type Scan(Type service)
        {
            // Only the service's own assembly and those that reference it can implement it.
            var serviceAssembly = service.Assembly.GetName().Name;
            return Candidates()
                .Where(a => a == service.Assembly || a.GetReferencedAssemblies().Any(r => r.Name == serviceAssembly))
                .SelectMany(LoadableTypes)
                .Where(t => t.IsPublic && t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters)
                .Where(t => Implements(service, t))
                .OrderBy(t => t.Assembly.GetName().Name, StringComparer.OrdinalIgnoreCase)
                .ThenBy(t => t.FullName, StringComparer.Ordinal)
                .FirstOrDefault();
        }

        // A type whose members name what this runtime can't load (Mono: the WPF-hosting forms) implements nothing here.
        static bool Implements(Type service, Type t)
        {
            try
            {
                return service.IsAssignableFrom(t)
                       && (t.GetConstructor(Type.EmptyTypes) != null || t.GetConstructor(new[] { typeof(IValvivexContainer) }) != null);
            }
            catch (TypeLoadException)
            {
                return false;
            }
        }

        /// <summary>
        /// The loaded assemblies, after loading once every .dll and .exe beside this library.
        /// </summary>
        static IEnumerable<Assembly> Candidates()
        {
            lock (scanLock)
            {
                if (!besideLoaded)
                {
                    besideLoaded = true;
                    LoadBeside();
                }
            }
            // The framework's own assemblies hold none of the program's services.
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !a.GlobalAssemblyCache);
        }

        static void LoadBeside()
        {
            string dir;
            try
            {
                dir = Path.GetDirectoryName(typeof(ValvivexContainer).Assembly.Location);
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.ToString());
                return;
            }
            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir))
                return;
            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .Select(a => a.GetName().Name), StringComparer.OrdinalIgnoreCase);
            foreach (var file in Directory.GetFiles(dir, "*.dll").Concat(Directory.GetFiles(dir, "*.exe")))
            {
                try
                {
                    var assemblyName = AssemblyName.GetAssemblyName(file);
                    if (loaded.Add(assemblyName.Name))
                        LoadAssembly(assemblyName, file);
                }
                catch (Exception e)
                {
                    // Native or foreign files beside the library are skipped.
                    Trace.WriteLine(string.Format("ValvivexContainer skips '{0}': {1}", file, e.Message));
                }
            }
        }

        /// <summary>
        /// By name when the host's folder is this one, else from the file (a host elsewhere, such as a COM client).
        /// </summary>
        static void LoadAssembly(AssemblyName assemblyName, string file)
        {
            try
            {
                Assembly.Load(assemblyName);
            }
            catch (FileNotFoundException)
            {
                Assembly.LoadFrom(file);
            }
        }

        static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
            catch (Exception)
            {
                return Enumerable.Empty<Type>();
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Writes the error with its context to the trace.
        /// </summary>
        public static void LogException(Exception ex, string _strFunctionName = null, StackTrace stackTrace = null, string[] trackLines = null)
        {
            try
            {
                var sb = new StringBuilder();
                sb.AppendFormat("[valvivex]|{0}|Exception|{1}", DateTime.Now.ToString("o"), _strFunctionName).AppendLine();
                if (ex != null)
                    sb.AppendLine(ex.ToString());
                if (stackTrace != null)
                    sb.AppendLine("Source stack:").AppendLine(stackTrace.ToString());
                if (trackLines != null && trackLines.Length > 0)
                    sb.AppendLine("Steps:").AppendLine(string.Join(Environment.NewLine, trackLines));
                Trace.WriteLine(sb.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Hands the error to the error resolver of the program (which tells the user), else traces it.
        /// </summary>
        public static void FailException(Exception ex, string _strFunctionName, StackTrace stackTrace = null, string[] trackLines = null, object dlgOwner = null)
        {
            IValvivexExceptionResolver resolver = null;
            try
            {
                resolver = new ValvivexContainer().Resolve<IValvivexExceptionResolver>();
            }
            catch (Exception e)
            {
                Trace.WriteLine("ValvivexContainer.FailException: no error resolver: " + e.Message);
            }
            if (resolver == null)
            {
                LogException(ex, _strFunctionName, stackTrace, trackLines);
                return;
            }
            try
            {
                resolver.FailException(ex, _strFunctionName, stackTrace, trackLines, dlgOwner);
            }
            catch (Exception e)
            {
                LogException(ex, _strFunctionName, stackTrace, trackLines);
                LogException(e, "ValvivexContainer.FailException: the error resolver failed");
            }
        }
    }
}
