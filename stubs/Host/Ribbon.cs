// Stand-in for Office's ribbon engine: reads the add-in's customUI XML and drives its callbacks by name.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Host
{
    public class RibbonControl : IRibbonControl
    {
        public string Id { get; set; }
        public string Tag { get; set; }
        public dynamic Context { get; set; }
    }

    /// <summary>One button, toggleButton, checkBox or menu of the XML with the state its callbacks last returned.</summary>
    public class RibbonItem
    {
        public XElement Element;
        public string Id, Tag, Kind, Label;
        public Image Image;
        public bool Enabled, Visible, Pressed, InContextMenu;
    }

    /// <summary>Office keeps one ribbon UI per add-in: Invalidate refreshes the ribbon of every open window, until its window disposes it.</summary>
    public class Ribbon : IRibbonUI, IDisposable
    {
        private static event Action Invalidated;
        private static readonly string[] Kinds = { "button", "toggleButton", "checkBox", "menu" };
        private readonly object callbacks;
        private readonly object context;
        private readonly SynchronizationContext ui = SynchronizationContext.Current;

        /// <summary>context: the Explorer (or an Inspector for the read/compose ribbons); contextMenu controls get the Explorer's Selection.</summary>
        public Ribbon(IRibbonExtensibility extensibility, object context, string ribbonId = "Microsoft.Outlook.Explorer")
        {
            callbacks = extensibility;
            this.context = context;
            Document = XDocument.Parse(extensibility.GetCustomUI(ribbonId));
            foreach (XElement e in Document.Descendants().Where(e => Kinds.Contains(e.Name.LocalName) && e.Attribute("id") != null))
                Items.Add(new RibbonItem { Element = e, Id = (string)e.Attribute("id"), Tag = (string)e.Attribute("tag"), Kind = e.Name.LocalName, InContextMenu = e.Ancestors().Any(a => a.Name.LocalName == "contextMenu") });
            if (Document.Root.Attribute("onLoad") is XAttribute onLoad)
                Call(onLoad.Value, this);
            Refresh();
            Invalidated += Post;
        }

        public XDocument Document { get; }
        public List<RibbonItem> Items { get; } = new List<RibbonItem>();
        public event Action Changed;

        public RibbonItem this[string id] => Items.First(i => i.Id == id);
        public RibbonItem For(XElement element) => Items.FirstOrDefault(i => i.Element == element);

        public IRibbonControl Control(RibbonItem item) => new RibbonControl { Id = item.Id, Tag = item.Tag, Context = item.InContextMenu ? ((Outlook.Explorer)context).Selection : context };

        /// <summary>Asks every callback (getLabel, getImage, getEnabled, getVisible, getPressed) again, as Office does after Invalidate.</summary>
        public void Refresh()
        {
            foreach (RibbonItem i in Items)
            {
                i.Label = Get(i, "label") as string ?? i.Id;
                i.Image = Get(i, "image") as Image;
                i.Enabled = Get(i, "enabled") as bool? ?? true;
                i.Visible = Get(i, "visible") as bool? ?? true;
                i.Pressed = Get(i, "pressed") as bool? ?? i.Pressed;
            }
            Changed?.Invoke();
        }

        /// <summary>Clicks a control: its onAction callback, with the new pressed state for toggle buttons and check boxes.</summary>
        public void Click(string id)
        {
            RibbonItem i = this[id];
            if (i.Kind == "toggleButton" || i.Kind == "checkBox")
                i.Pressed = !i.Pressed;
            Call((string)i.Element.Attribute("onAction"), Control(i), i.Pressed);
        }

        public void Invalidate() => Invalidated?.Invoke();

        public void Dispose() => Invalidated -= Post;

        private void Post()
        {
            if (ui == null || ui == SynchronizationContext.Current)
                Refresh();
            else
                ui.Post(_ => Refresh(), null);
        }

        public void InvalidateControl(string ControlID) => Invalidate();

        private object Get(RibbonItem i, string property)
        {
            if (i.Element.Attribute("get" + char.ToUpper(property[0]) + property.Substring(1)) is XAttribute callback)
            {
                try { return Call(callback.Value, Control(i)); }
                catch (Exception ex) { Console.Error.WriteLine("ribbon " + callback.Value + "(" + i.Id + "): " + ex.Message); return null; }
            }
            string value = property == "image" ? null : (string)i.Element.Attribute(property);
            return value == null || property == "label" ? value : (object)(value == "true");
        }

        /// <summary>Calls a callback by name; parameters beyond those the method takes are dropped.</summary>
        private object Call(string name, params object[] args)
        {
            MethodInfo m = callbacks.GetType().GetMethods().Where(x => x.Name == name && x.GetParameters().Length <= args.Length).OrderByDescending(x => x.GetParameters().Length).First();
            try { return m.Invoke(m.IsStatic ? null : callbacks, args.Take(m.GetParameters().Length).ToArray()); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }
    }
}
