// Stand-in for the editor's main window: holds the net windows, the File, Plugins and
// Analyzers menus, and carries out the commands plug-ins invoke.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using PetriNetBase;

namespace PetriTool
{
    public class FormMain : Form
    {
        /// <summary>The tray icon plug-ins show balloon tips on.</summary>
        public static NotifyIcon NotifyIcon { get; private set; } = new NotifyIcon { Icon = SystemIcons.Application, Text = "PetriTool" };

        private readonly MenuStrip menu = new MenuStrip();
        private readonly List<object> plugins = new List<object>();
        private FormChild current;

        public FormMain()
        {
            Text = "PetriTool";
            Size = new Size(900, 650);
            IsMdiContainer = true;
            MainMenuStrip = menu;
            Controls.Add(menu);
            AddMenuItem("File\\Open...", (s, e) => OpenWithDialog());
            AddMenuItem("File\\Exit", (s, e) => Close());
        }

        /// <summary>The current net window, or null.</summary>
        internal FormChild CurrentChild
        {
            get { return current != null && !current.IsDisposed ? current : null; }
        }

        internal void ShowNet(PetriNet net, string path)
        {
            FormChild child = new FormChild(net, path) { MdiParent = this };
            child.Activated += (s, e) => current = child;
            child.FormClosed += (s, e) => { if (current == child) current = null; };
            current = child;
            child.Show();
            child.WindowState = FormWindowState.Maximized;
        }

        /// <summary>Adds a menu item; '\' separates the submenus.</summary>
        internal void AddMenuItem(string path, EventHandler handler)
        {
            ToolStripItemCollection items = menu.Items;
            string[] parts = path.Split('\\');
            for (int i = 0; i < parts.Length - 1; i++)
            {
                ToolStripMenuItem sub = items.OfType<ToolStripMenuItem>().FirstOrDefault(m => m.Text == parts[i]);
                if (sub == null)
                {
                    sub = new ToolStripMenuItem(parts[i]);
                    items.Add(sub);
                }
                items = sub.DropDownItems;
            }
            items.Add(new ToolStripMenuItem(parts[parts.Length - 1], null, (s, e) => RunGuarded(handler, s, e)));
        }

        internal void RunGuarded(EventHandler handler, object sender, EventArgs e)
        {
            try
            {
                handler(sender, e);
            }
            catch (Exception ex)
            {
                new InfoMessage.ExceptionMessage(ex).ShowDialog(this);
            }
        }

        internal void OpenFile(string path)
        {
            ShowNet(PnmlReader.Read(path), path);
        }

        private void OpenWithDialog()
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = "PNML files (*.pnml)|*.pnml|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    OpenFile(dialog.FileName);
            }
        }

        /// <summary>Carries out a command a plug-in invoked.</summary>
        internal void Invoke(Commands command, string path)
        {
            switch (command)
            {
                case Commands.CreateNew:
                case Commands.NewNet:
                    ShowNet(new PetriNet(), null);
                    break;
                case Commands.ClearNet:
                    if (CurrentChild == null)
                        ShowNet(new PetriNet(), null);
                    else
                        CurrentChild.SetNet(new PetriNet(), null);
                    break;
                case Commands.PnmOpen:
                    if (path == null)
                        OpenWithDialog();
                    else
                        OpenFile(path);
                    break;
                case Commands.AboutBox:
                    MessageBox.Show(AboutText(), "About PetriTool");
                    break;
                case Commands.ArcStandardView:
                case Commands.AutoLayout:
                    break;
            }
        }

        private string AboutText()
        {
            StringBuilder sb = new StringBuilder("PetriTool host\r\n\r\nPlug-ins:\r\n");
            foreach (object plugin in plugins)
            {
                Type type = plugin.GetType();
                MenuItemNameAttribute name = type.GetCustomAttribute<MenuItemNameAttribute>();
                AddinAuthorAttribute author = type.GetCustomAttribute<AddinAuthorAttribute>();
                sb.AppendFormat("{0} ({1}){2}\r\n", name != null ? name.MenuItemName : type.Name, type.Assembly.GetName().Name,
                    author != null ? ", " + author.Author : "");
            }
            return sb.ToString();
        }

        /// <summary>Creates every plug-in and analyzer found in the assemblies beside the program.</summary>
        internal void LoadPlugins(PDNAppDescriptor descriptor)
        {
            string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            foreach (string file in Directory.GetFiles(folder, "*.dll").OrderBy(f => f))
            {
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                catch (BadImageFormatException)
                {
                    continue;
                }
                foreach (Type type in types)
                {
                    if (!type.IsPublic || type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
                        continue;
                    bool isPlugin = typeof(IPDNPlugin).IsAssignableFrom(type);
                    bool isAnalyzer = typeof(IPetriNetAnalyzer).IsAssignableFrom(type);
                    if (!isPlugin && !isAnalyzer)
                        continue;
                    object instance = Activator.CreateInstance(type);
                    plugins.Add(instance);
                    if (isPlugin)
                        ((IPDNPlugin)instance).Initialize(descriptor);
                    if (isAnalyzer)
                        AddAnalyzer((IPetriNetAnalyzer)instance);
                }
            }
        }

        private void AddAnalyzer(IPetriNetAnalyzer analyzer)
        {
            Type type = analyzer.GetType();
            MenuItemNameAttribute item = type.GetCustomAttribute<MenuItemNameAttribute>();
            MenuGroupNameAttribute group = type.GetCustomAttribute<MenuGroupNameAttribute>();
            string path = (group != null ? group.MenuGroupName + "\\" : "") + (item != null ? item.MenuItemName : type.Name);
            AddMenuItem("Analyzers\\" + path, (s, e) =>
            {
                if (CurrentChild == null || CurrentChild.CurrentRootPetriNet == null)
                    MessageBox.Show("Please open a net first!");
                else
                    analyzer.Analyze(CurrentChild.CurrentRootPetriNet, CurrentChild);
            });
        }
    }
}
