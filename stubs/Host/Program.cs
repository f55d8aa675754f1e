// STAND-IN: plays AutoCAD's part for the plug-in under Mono, and no more.
// mono AcadHost.exe <drawing file> <dll>...  opens the drawing, loads each DLL as NETLOAD does
// (Initialize of each IExtensionApplication, every [CommandMethod] name), then runs the commands typed
// on standard input at a "Command: " prompt. Prompts inside a command read the following lines.
// SAVE saves; MOVE moves objects, as AutoCAD's own command; QUIT or end of input saves and ends.
// A Windows Forms message loop keeps modeless windows alive.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace AcadHost
{
    static class Program
    {
        static readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        static readonly Dictionary<string, Action> commands = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
        static readonly List<IExtensionApplication> apps = new List<IExtensionApplication>();

        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length < 1) { Console.Error.WriteLine("usage: mono AcadHost.exe <drawing file> <dll>..."); Environment.Exit(2); }
            Console.OutputEncoding = new UTF8Encoding(false);
            // Standard input goes to one queue: the idle UI thread takes commands from it, prompts take answers.
            Editor.Input = new QueueReader();
            new Thread(() =>
            {
                var stdin = new StreamReader(Console.OpenStandardInput(), Encoding.UTF8);
                string l;
                while ((l = stdin.ReadLine()) != null) lines.Add(l);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();
            // As AutoCAD does, the commands of an assembly a plug-in loads itself (a loader's tool DLL) are registered too.
            AppDomain.CurrentDomain.AssemblyLoad += (s, e) =>
            {
                if (e.LoadedAssembly.GetReferencedAssemblies().Any(r => r.Name == "Autodesk.AutoCAD")) RegisterCommands(e.LoadedAssembly);
            };
            Application.DocumentManager.Open(Path.GetFullPath(args[0]));
            foreach (var dll in args.Skip(1)) NetLoad(Path.GetFullPath(dll));

            Console.Write("Command: ");
            bool busy = false;
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                if (busy) return;
                string line;
                if (!lines.TryTake(out line))
                {
                    if (lines.IsCompleted) { timer.Stop(); Console.WriteLine(); Quit(); }
                    return;
                }
                if (Console.IsInputRedirected) Console.WriteLine(line);
                busy = true;
                try
                {
                    if (!RunCommand(line.Trim())) { timer.Stop(); Quit(); return; }
                }
                finally { busy = false; }
                Console.Write("Command: ");
            };
            timer.Start();
            System.Windows.Forms.Application.Run();
            Environment.Exit(0);
        }

        static void NetLoad(string path)
        {
            try
            {
                var types = RegisterCommands(Assembly.LoadFrom(path));
                foreach (var t in types.Where(t => typeof(IExtensionApplication).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface))
                {
                    var app = (IExtensionApplication)Activator.CreateInstance(t);
                    apps.Add(app);
                    app.Initialize();
                }
            }
            catch (System.Exception e)
            {
                Console.WriteLine("Cannot load assembly. Error details: " + e);
            }
        }

        // Every [CommandMethod] of an assembly; a name already registered keeps its first method.
        static Type[] RegisterCommands(Assembly asm)
        {
            Type[] types;
            try { types = asm.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (var t in types)
            {
                foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    foreach (var a in m.GetCustomAttributesData().Where(a => a.AttributeType == typeof(CommandMethodAttribute)))
                    {
                        var name = (string)a.ConstructorArguments[a.ConstructorArguments.Count > 1 ? 1 : 0].Value;
                        var method = m;
                        if (!commands.ContainsKey(name))
                            commands[name] = () => method.Invoke(method.IsStatic ? null : Instance(method.DeclaringType), null);
                    }
            }
            return types;
        }

        // One instance per declaring type, made at its first command, as AutoCAD does.
        static object Instance(Type t)
        {
            object o;
            if (!instances.TryGetValue(t, out o)) instances[t] = o = Activator.CreateInstance(t);
            return o;
        }

        static bool RunCommand(string name)
        {
            if (name.Length == 0) return true;
            if (name.Equals("QUIT", StringComparison.OrdinalIgnoreCase)) return false;
            var doc = Application.DocumentManager.MdiActiveDocument;
            Action run;
            if (name.Equals("SAVE", StringComparison.OrdinalIgnoreCase)) run = doc.Save;
            else if (name.Equals("MOVE", StringComparison.OrdinalIgnoreCase)) run = () => Move(doc);
            else if (!commands.TryGetValue(name, out run))
            {
                Console.WriteLine("Unknown command \"" + name.ToUpperInvariant() + "\".  Press F1 for help.");
                return true;
            }
            try { run(); }
            catch (System.Exception e) { Console.WriteLine("Unhandled exception: " + (e.InnerException ?? e)); }
            doc.RaiseCommandEnded(name.ToUpperInvariant());
            return true;
        }

        // AutoCAD's MOVE: the pick-first set, or the objects selected now (made the pick-first set, as clicking them
        // before the command would), moved from the base point to the second point; the pick-first set is cleared after, or on cancel.
        static void Move(Document doc)
        {
            Editor ed = doc.Editor;
            try
            {
                PromptSelectionResult sel = ed.SelectImplied();
                if (sel.Status != PromptStatus.OK)
                {
                    sel = ed.GetSelection(null);
                    if (sel.Status != PromptStatus.OK) return;
                    ed.SetImpliedSelection(sel.Value.Cast<SelectedObject>().Select(o => o.ObjectId).ToArray());
                }
                PromptPointResult from = ed.GetPoint(new PromptPointOptions("\nSpecify base point:"));
                if (from.Status != PromptStatus.OK) return;
                PromptPointResult to = ed.GetPoint(new PromptPointOptions("\nSpecify second point:"));
                if (to.Status != PromptStatus.OK) return;
                using (doc.LockDocument())
                using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                {
                    foreach (SelectedObject o in sel.Value)
                        ((Entity)tr.GetObject(o.ObjectId, OpenMode.ForWrite)).TransformBy(Matrix3d.Displacement(to.Value - from.Value));
                    tr.Commit();
                }
            }
            finally { ed.SetImpliedSelection(new ObjectId[0]); }
        }

        static void Quit()
        {
            Application.DocumentManager.MdiActiveDocument?.Save();
            Application.DocumentManager.CloseActive();
            foreach (var app in apps) app.Terminate();
            System.Windows.Forms.Application.Exit();
        }

        sealed class QueueReader : TextReader
        {
            public override string ReadLine()
            {
                string l;
                return lines.TryTake(out l, Timeout.Infinite) ? l : null;
            }
        }
    }
}
