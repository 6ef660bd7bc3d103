// The example host: does the native host's part for the COM and plug-in parts.
//   mono bin/Host.exe <assembly> <type> <method> [args] [-- <method> [args]]...
// The assembly is loaded (a path, or a name looked up beside Host.exe), the type is created once
// (as the host creates the COM class) and each method is called in turn on that instance; a control that
// is no form is shown in a window; HOST_KEEP_OPEN=<seconds> keeps the windows open after the calls ("wait": until closed).
// Arguments: "@file" gives the file's text; "null" gives null; for a COM IStream parameter the
// argument is a file read through a managed IStream, or "-" for an empty output stream; "stream:<file>"
// or "stream:-" hands such a stream to an object parameter; "dom:<file>" or "dom:-" hands a managed MSXML
// DOMDocument (NETMSXML2.DOMDocument60Class, also an IStream) where the native host hands an MSXML document, printed
// after the call; an XmlElement parameter gets the file's
// root element; an array parameter takes its items separated by commas. Each return value, every out/ref value and every output stream is printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace Host
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: Host <assembly> <type> <method> [args] [-- <method> [args]]...");
                return 2;
            }
            var assembly = LoadAssembly(args[0]);
            var type = assembly.GetType(args[1], true);
            object target = type.IsAbstract && type.IsSealed ? null : Activator.CreateInstance(type);
            var window = ShowControl(target as Control);
            if (target != null)
                PrintEvents(target);
            var calls = Split(args.Skip(2).ToList());
            int rc = 0;
            foreach (var call in calls)
            {
                try
                {
                    Invoke(type, target, call[0], call.Skip(1).ToArray());
                }
                catch (Exception e)
                {
                    var inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                    Console.WriteLine(call[0] + " threw " + inner.GetType().FullName + ": " + inner.Message);
                    rc = 1;
                }
                if (window != null)
                    Application.DoEvents();
            }
            KeepOpen(window);
            (target as IDisposable)?.Dispose();
            return rc;
        }

        // A control that is no form is embedded in a window, as the native host embeds it.
        static Form ShowControl(Control control)
        {
            if (control == null || control is Form)
                return null;
            var window = new Form { Text = control.GetType().FullName, Width = 1000, Height = 750 };
            control.Dock = DockStyle.Fill;
            window.Controls.Add(control);
            window.Show();
            Application.DoEvents();
            return window;
        }

        // Every public event of the instance is printed with its arguments, as the host receives them.
        static void PrintEvents(object target)
        {
            foreach (var e in target.GetType().GetEvents(BindingFlags.Public | BindingFlags.Instance))
            {
                var invoke = e.EventHandlerType.GetMethod("Invoke");
                if (invoke == null || invoke.ReturnType != typeof(void) || e.DeclaringType.Assembly == typeof(Control).Assembly || e.DeclaringType.Assembly == typeof(System.ComponentModel.Component).Assembly)
                    continue;
                var parameters = invoke.GetParameters().Select(p => System.Linq.Expressions.Expression.Parameter(p.ParameterType, p.Name)).ToArray();
                var values = System.Linq.Expressions.Expression.NewArrayInit(typeof(object),
                    parameters.Select(p => System.Linq.Expressions.Expression.Convert(p, typeof(object))));
                var call = System.Linq.Expressions.Expression.Call(typeof(Program).GetMethod(nameof(PrintEvent), BindingFlags.NonPublic | BindingFlags.Static),
                    System.Linq.Expressions.Expression.Constant(e.Name), values);
                e.AddEventHandler(target, System.Linq.Expressions.Expression.Lambda(e.EventHandlerType, call, parameters).Compile());
            }
        }

        static void PrintEvent(string name, object[] args)
        {
            Console.WriteLine("event " + name + "(" + string.Join(", ", args) + ")");
        }

        // HOST_KEEP_OPEN=<seconds> keeps the windows open after the calls ("wait": until they are closed).
        static void KeepOpen(Form window)
        {
            string keep = Environment.GetEnvironmentVariable("HOST_KEEP_OPEN");
            if (string.IsNullOrEmpty(keep))
                return;
            var until = keep == "wait" ? DateTime.MaxValue : DateTime.Now.AddSeconds(double.Parse(keep));
            while (Application.OpenForms.Count > 0 && DateTime.Now < until)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        static Assembly LoadAssembly(string name)
        {
            if (File.Exists(name))
                return Assembly.LoadFrom(Path.GetFullPath(name));
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var ext in new[] { ".dll", ".exe" })
            {
                string path = Path.Combine(dir, name + ext);
                if (File.Exists(path))
                    return Assembly.LoadFrom(path);
            }
            return Assembly.Load(name);
        }

        static List<string[]> Split(List<string> args)
        {
            var calls = new List<string[]>();
            var current = new List<string>();
            foreach (var a in args)
            {
                if (a == "--")
                {
                    if (current.Count > 0) calls.Add(current.ToArray());
                    current = new List<string>();
                }
                else current.Add(a);
            }
            if (current.Count > 0) calls.Add(current.ToArray());
            return calls;
        }

        static void Invoke(Type type, object target, string name, string[] args)
        {
            // "A.B.Method" calls Method on the object that property A.B of the instance gives
            var path = name.Split('.');
            for (int i = 0; i < path.Length - 1; i++)
            {
                target = type.GetProperty(path[i]).GetValue(target);
                type = target.GetType();
            }
            name = path[path.Length - 1];
            var flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
            // the members a COM host reaches through the class's interfaces count too (explicit implementations)
            var candidates = type.GetMethods(flags).Concat(type.GetInterfaces().SelectMany(i => i.GetMethods())).Where(m => m.Name == name)
                .Where(m => m.GetParameters().Length == args.Length
                            || m.GetParameters().Count(p => !(p.IsOut && !p.IsIn)) == args.Length).ToList();
            var prop = type.GetProperty(name, flags) ?? type.GetInterfaces().Select(i => i.GetProperty(name)).FirstOrDefault(p => p != null);
            if (candidates.Count == 0 && prop != null)
            {
                if (args.Length == 0)
                    Print(name, prop.GetValue(target));
                else
                    prop.SetValue(target, Convert(args[0], prop.PropertyType, new List<Output>()));
                return;
            }
            if (candidates.Count == 0)
                throw new MissingMethodException(type.FullName, name);
            var method = candidates.OrderByDescending(m => m.GetParameters().Length == args.Length).First();
            var parameters = method.GetParameters();
            bool everyParameterGiven = parameters.Length == args.Length;
            var values = new object[parameters.Length];
            var outputs = new List<Output>();
            int next = 0;
            for (int i = 0; i < parameters.Length; i++)
            {
                var p = parameters[i];
                var ptype = p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType;
                if (p.IsOut && !p.IsIn && !everyParameterGiven)
                    values[i] = ptype.IsValueType ? Activator.CreateInstance(ptype) : null;
                else
                    values[i] = Convert(args[next++], ptype, outputs);
            }
            object result = method.Invoke(method.IsStatic ? null : target, values);
            if (method.ReturnType != typeof(void))
                Print(name, result);
            for (int i = 0; i < parameters.Length; i++)
                if (parameters[i].ParameterType.IsByRef)
                    Print(parameters[i].Name, values[i]);
            foreach (var o in outputs)
                Console.WriteLine("stream " + o.Name + ":" + Environment.NewLine + (o.Document != null ? o.Document.xml : Encoding.UTF8.GetString(o.Stream.ToArray())));
        }

        class Output
        {
            public string Name;
            public MemoryStream Stream;
            public NETMSXML2.DOMDocument60Class Document;
        }

        static object Convert(string arg, Type type, List<Output> outputs)
        {
            if (arg == "null")
                return null;
            if (arg.StartsWith("dom:"))
            {
                var document = new NETMSXML2.DOMDocument60Class();
                if (arg != "dom:-" && !document.load(File.ReadAllBytes(arg.Substring(4).TrimStart('@'))))
                    throw new ArgumentException(arg + " is no XML document");
                outputs.Add(new Output { Name = "#" + (outputs.Count + 1), Document = document });
                return document;
            }
            if (arg.StartsWith("stream:") || (typeof(IStream).IsAssignableFrom(type) || type == typeof(VALVIVEX.Tools.ComTypes.IStream)) && type.IsInterface)
                return OpenStream(arg.StartsWith("stream:") ? arg.Substring(7) : arg, outputs);
            if (typeof(XmlNode).IsAssignableFrom(type))
            {
                var doc = new XmlDocument();
                doc.Load(arg.TrimStart('@'));
                return typeof(XmlElement).IsAssignableFrom(type) ? (object)doc.DocumentElement : doc;
            }
            if (arg.StartsWith("@"))
                arg = File.ReadAllText(arg.Substring(1));
            if (type == typeof(string) || type == typeof(object))
                return arg;
            if (type.IsArray)
            {
                // an array: its items separated by commas ("" gives an empty array)
                var items = arg.Length == 0 ? new string[0] : arg.Split(',');
                var array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++)
                    array.SetValue(Convert(items[i], type.GetElementType(), outputs), i);
                return array;
            }
            if (type.IsEnum)
                return Enum.Parse(type, arg, true);
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            return System.Convert.ChangeType(arg, underlying, System.Globalization.CultureInfo.InvariantCulture);
        }

        static IStream OpenStream(string file, List<Output> outputs)
        {
            if (file == "-" || file == "")
            {
                var output = new Output { Name = "#" + (outputs.Count + 1), Stream = new MemoryStream() };
                outputs.Add(output);
                return new ManagedIStream(output.Stream);
            }
            return new ManagedIStream(new MemoryStream(File.ReadAllBytes(file.TrimStart('@'))));
        }

        static void Print(string name, object value)
        {
            if (value is IStream s)
            {
                var ms = new MemoryStream();
                ManagedIStream.CopyTo(s, ms);
                value = Encoding.UTF8.GetString(ms.ToArray());
            }
            else if (value is XmlNode node)
                value = node.OuterXml;
            else if (value is Array array)
                value = string.Join(", ", array.Cast<object>());
            Console.WriteLine(name + " = " + (value ?? "null"));
        }
    }
}
