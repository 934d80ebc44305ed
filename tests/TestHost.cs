using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PetriNetBase;
using PetriTool;

namespace Tests
{
    /// <summary>What the plug-in tests share: files beside the tests (nets/, testdata/), the host's reader and descriptor.</summary>
    internal static class TestHost
    {
        /// <summary>A file beside the test assembly, e.g. FilePath("nets", "sample.pnml").</summary>
        public static string FilePath(params string[] parts)
        {
            return Path.Combine(new[] { AppDomain.CurrentDomain.BaseDirectory }.Concat(parts).ToArray());
        }

        /// <summary>A PNML net beside the test assembly, read by the host's reader.</summary>
        public static PetriNet Net(params string[] parts)
        {
            return PnmlReader.Read(FilePath(parts));
        }

        /// <summary>sample.pnml with p1 bounded to 1 and an arc t1 -> p1: firing keeps p1's count.</summary>
        public static PetriNet BoundedSelfLoop()
        {
            PetriNet net = Net("nets", "sample.pnml");
            Place p1 = net.GetPlaces()[0];
            p1.Capacity = new CapacityInt { Value = 1 };
            net.AddEdge(net.GetTransitions()[0], p1, null);
            return net;
        }

        /// <summary>
        /// The descriptor the host hands to plug-ins, with the net opened in the main window first (none when null),
        /// and the command line's arguments and p: parameters (none when null).
        /// </summary>
        public static PDNAppDescriptor Descriptor(FormMain main, string netPath, List<string> args = null, Dictionary<string, string> parameters = null)
        {
            if (netPath != null)
                typeof(FormMain).GetMethod("OpenFile", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, new object[] { netPath });
            return (PDNAppDescriptor)typeof(PDNAppDescriptor).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic)[0]
                .Invoke(new object[] { main, args ?? new List<string>(), parameters ?? new Dictionary<string, string>() });
        }

        /// <summary>Calls a method of the target by name, also a non-public one.</summary>
        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
        }

        /// <summary>Runs a click handler of the control, as a click on it does.</summary>
        public static void Click(object control, string handler)
        {
            Call(control, handler, null, EventArgs.Empty);
        }

        /// <summary>A non-public field of the target, e.g. a control of a form.</summary>
        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>The text a method of the target writes to the file given as its first argument.</summary>
        public static string Written(object target, string method, params object[] args)
        {
            string file = Path.GetTempFileName();
            try
            {
                Call(target, method, new object[] { file }.Concat(args).ToArray());
                return File.ReadAllText(file);
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>Runs the action in a new temporary directory made the current one; then goes back and deletes it.</summary>
        public static void InTempDirectory(Action<string> action)
        {
            string dir = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N")), old = Environment.CurrentDirectory;
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
            try
            {
                action(dir);
            }
            finally
            {
                Environment.CurrentDirectory = old;
                Directory.Delete(dir, true);
            }
        }

        /// <summary>What the action writes to the console, without carriage returns.</summary>
        public static string Output(Action action)
        {
            TextWriter old = Console.Out;
            var sw = new StringWriter();
            Console.SetOut(sw);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(old);
            }
            return sw.ToString().Replace("\r", "");
        }

        /// <summary>Runs the action while a timer closes every dialog and message box it opens (as Cancel), or hands each open window to answer.</summary>
        public static void WithDialogsClosed(Action action, Action<Form> answer = null)
        {
            using (Timer timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) (answer ?? (g => g.Close()))(f); };
                timer.Start();
                action();
            }
        }
    }
}
