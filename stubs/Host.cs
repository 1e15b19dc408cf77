// Stand-in for the client that loads the add-ins (the host): injects services, wires topics and linkage, opens documents.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BRITEZA.RENRILIN.AddIn;
using BRITEZA.RENRILIN.Client.Common;
using BRITEZA.RENRILIN.Entity;
using BRITEZA.RENRILIN.Entity.Interface;
using BRITEZA.RENRILIN.IoC;
using BRITEZA.RENRILIN.MVC.EventBroker;
using BRITEZA.RENRILIN.Remoting;

namespace BRITEZA.RENRILIN.MVC.AddIn
{
    public class AddInHost : IAddInContainer
    {
        public const string OnLoadTopic = "topic://BRITEZA.RENRILIN.Interface/AddIn/OnLoad";
        /// <summary>The file that SaveDocument writes and a start without documents reads.</summary>
        public static string DocumentsFile = "Documents.txt";

        public readonly EventHub Broker = new EventHub();
        public readonly StockQuoteService StockQuote;
        public readonly Dictionary<Type, object> Services = new Dictionary<Type, object>();
        /// <summary>The open documents, each with the string it was opened with.</summary>
        public readonly List<KeyValuePair<string, Control>> Documents = new List<KeyValuePair<string, Control>>();
        public readonly TableLayoutPanel DocumentArea = new TableLayoutPanel { Dock = DockStyle.Fill, RowCount = 1, RowStyles = { new RowStyle(SizeType.Percent, 100) } };
        readonly Type[] types;

        public AddInHost(params Assembly[] addIns)
        {
            types = addIns.SelectMany(a => a.GetTypes()).ToArray();
            StockQuote = new StockQuoteService(Broker);
            Services[typeof(Style)] = new Style();
            Services[typeof(IAddInContainer)] = this;
            Services[typeof(IStockQuote)] = StockQuote;
            Services[typeof(IBusiness)] = new Business(StockQuote);
            Services[typeof(IRemoting)] = new Remoting.Remoting();
        }

        /// <summary>Makes an add-in: its dependencies set by type, its topics subscribed.</summary>
        public object Create(Type type)
        {
            object o = Activator.CreateInstance(type);
            foreach (PropertyInfo p in type.GetProperties())
            {
                object service;
                if (p.IsDefined(typeof(DependencyAttribute), true) && Services.TryGetValue(p.PropertyType, out service))
                    p.SetValue(o, service, null);
            }
            Broker.Register(o);
            return o;
        }

        /// <summary>Sets the [AddInParameter] properties named in "a=1;b=2".</summary>
        public void SetParameters(object o, string parameters)
        {
            foreach (string pair in (parameters ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = eq < 0 ? pair : pair.Substring(0, eq), value = eq < 0 ? "" : pair.Substring(eq + 1);
                PropertyInfo p = Parameters(o.GetType()).FirstOrDefault(x => string.Equals(x.Name, name.Trim(), StringComparison.OrdinalIgnoreCase));
                if (p == null)
                    continue;
                object v = p.PropertyType == typeof(StockCode) ? StockCode.Parse(value) : TypeDescriptor.GetConverter(p.PropertyType).ConvertFromInvariantString(value);
                p.SetValue(o, v, null);
            }
        }

        static IEnumerable<PropertyInfo> Parameters(Type type)
        {
            return type.GetProperties().Where(p => p.IsDefined(typeof(AddInParameterAttribute), true) && p.CanWrite);
        }

        /// <summary>The tool strip item class of that name, made and given its parameters; null when no add-in has it.</summary>
        public ToolStripItem CreateToolStripItem(string className, string parameters)
        {
            Type type = types.FirstOrDefault(t => t.Name == className && t.IsDefined(typeof(AddInToolStripItemAttribute), false));
            if (type == null)
                return null;
            ToolStripItem item = (ToolStripItem)Create(type);
            SetParameters(item, parameters);
            // An item that doesn't name itself is shown by its add-in name.
            if (string.IsNullOrEmpty(item.Text) && item is ToolStripMenuItem)
                item.Text = ((AddInToolStripItemAttribute)type.GetCustomAttributes(typeof(AddInToolStripItemAttribute), false)[0]).Name;
            return item;
        }

        #region 文档
        /// <summary>Opens "名称 参数=值;参数=值": the view of that name, or a plain page with the string.</summary>
        public void LoadDocument(string document)
        {
            Open(document);
        }

        public Control Open(string document)
        {
            document = document.Trim();
            int sp = document.IndexOf(' ');
            string name = sp < 0 ? document : document.Substring(0, sp);
            Type type = types.FirstOrDefault(t => t.GetCustomAttributes(typeof(AddInPartAttribute), false).Cast<AddInPartAttribute>().Any(a => a.Name == name));
            Control view;
            if (type == null)
            {
                view = new Label { Text = document };
            }
            else
            {
                view = (Control)Create(type);
                SetParameters(view, sp < 0 ? "" : document.Substring(sp + 1));
                Link(view);
            }
            view.Dock = DockStyle.Fill;
            Documents.Add(new KeyValuePair<string, Control>(document, view));
            Arrange();
            return view;
        }

        /// <summary>Opens documents one by one, publishing the progress on the OnLoad topic.</summary>
        public void LoadDocuments(IList<string> documents)
        {
            for (int i = 0; i < documents.Count; i++)
            {
                Broker.Publish(OnLoadTopic, this, new DataEventArgs<ProgressData>(new ProgressData(i, documents.Count, "正在加载 " + documents[i])));
                LoadDocument(documents[i]);
            }
            Broker.Publish(OnLoadTopic, this, new DataEventArgs<ProgressData>(new ProgressData(documents.Count, documents.Count, "功能方案加载完成")));
        }

        /// <summary>Writes the open documents, with their parameters as they are now, to DocumentsFile.</summary>
        public void SaveDocument()
        {
            File.WriteAllLines(DocumentsFile, Documents.Select(d => Describe(d.Key, d.Value)).ToArray());
        }

        static string Describe(string document, Control view)
        {
            List<string> values = new List<string>();
            foreach (PropertyInfo p in Parameters(view.GetType()).Where(p => p.CanRead && p.GetGetMethod() != null))
            {
                object v = p.GetValue(view, null);
                if (v != null)
                    values.Add(p.Name + "=" + (v is StockCode ? v.ToString() : TypeDescriptor.GetConverter(v).ConvertToInvariantString(v)));
            }
            string name = document.Split(' ')[0];
            return values.Count == 0 ? document : name + " " + string.Join(";", values.ToArray());
        }

        /// <summary>Closes the document that has the focus, else the last one.</summary>
        public void CloseDocument()
        {
            if (Documents.Count == 0)
                return;
            int i = Documents.FindIndex(d => d.Value.ContainsFocus);
            if (i < 0)
                i = Documents.Count - 1;
            Control view = Documents[i].Value;
            Documents.RemoveAt(i);
            Broker.Unregister(view);
            Arrange();
            view.Dispose();
        }

        void Arrange()
        {
            DocumentArea.SuspendLayout();
            DocumentArea.Controls.Clear();
            DocumentArea.ColumnStyles.Clear();
            DocumentArea.ColumnCount = Math.Max(1, Documents.Count);
            for (int i = 0; i < Documents.Count; i++)
            {
                DocumentArea.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / Documents.Count));
                DocumentArea.Controls.Add(Documents[i].Value, i, 0);
            }
            DocumentArea.ResumeLayout();
        }
        #endregion

        #region 联动
        /// <summary>An event "切换X" of the view calls the "设置X" methods of the other open views.</summary>
        void Link(Control view)
        {
            foreach (EventInfo ev in view.GetType().GetEvents())
            {
                foreach (LinkageEventPublicationAttribute a in ev.GetCustomAttributes(typeof(LinkageEventPublicationAttribute), true))
                {
                    string target = a.Name.Replace("切换", "设置");
                    EventHandler relay = (sender, e) => Relay(view, target, sender, e);
                    ev.AddEventHandler(view, Delegate.CreateDelegate(ev.EventHandlerType, relay.Target, relay.Method));
                }
            }
        }

        void Relay(Control source, string name, object sender, EventArgs e)
        {
            foreach (Control view in Documents.Select(d => d.Value).Where(v => v != source).ToArray())
            {
                foreach (MethodInfo m in view.GetType().GetMethods())
                {
                    if (m.GetCustomAttributes(typeof(LinkageEventSubscriptionAttribute), true).Cast<LinkageEventSubscriptionAttribute>().Any(s => s.Name == name)
                        && m.GetParameters()[1].ParameterType.IsInstanceOfType(e))
                        m.Invoke(view, new object[] { sender, e });
                }
            }
        }
        #endregion

        #region 窗口
        /// <summary>The client's window: menus and tool strip from stubs/data/layout.txt, and the document area.</summary>
        public Form CreateWindow()
        {
            Form form = new Form { Text = "行情", Width = 1200, Height = 760, Icon = VersionUtility.GetObject<System.Drawing.Icon>("logo") };
            MenuStrip menu = new MenuStrip();
            ToolStrip tools = new ToolStrip { Name = "tools", GripStyle = ToolStripGripStyle.Hidden };
            foreach (string[] r in StubData.Rows("layout.txt"))
            {
                ToolStripItem item = CreateToolStripItem(r[1], r.Length > 2 ? r[2] : "");
                if (item == null)
                    continue;
                if (r[0] == "tool")
                {
                    tools.Items.Add(item);
                    continue;
                }
                ToolStripMenuItem owner = menu.Items.Cast<ToolStripMenuItem>().FirstOrDefault(m => m.Text == r[0]);
                if (owner == null)
                    menu.Items.Add(owner = new ToolStripMenuItem(r[0]));
                owner.DropDownItems.Add(item);
            }
            // Like the .NET Framework's tool strip layout, read the size of items that don't size themselves (Mono's doesn't).
            bool sizing = false;
            tools.Layout += (s, e) =>
            {
                if (sizing)
                    return;
                sizing = true;
                foreach (ToolStripItem i in tools.Items)
                    if (!i.AutoSize)
                        i.Size = i.Size;
                sizing = false;
            };
            form.Controls.Add(DocumentArea);
            form.Controls.Add(tools);
            form.Controls.Add(menu);
            form.MainMenuStrip = menu;
            return form;
        }
        #endregion
    }
}
