// Stand-in for the Office shared library (Microsoft.Office.Core): command bars and the ribbon interfaces.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using stdole;

namespace Microsoft.Office.Core
{
    public enum MsoControlType { msoControlButton = 1, msoControlPopup = 10 }
    public enum MsoButtonStyle { msoButtonAutomatic = 0, msoButtonIcon = 1, msoButtonCaption = 2, msoButtonIconAndCaption = 3 }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    public interface IRibbonControl
    {
        string Id { get; }
        dynamic Context { get; }
        string Tag { get; }
    }

    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public class CommandBars
    {
        public CommandBar ActiveMenuBar { get; } = new CommandBar("Menu Bar");
    }

    public class CommandBar
    {
        public CommandBar(string name) => Name = name;

        public string Name { get; }
        public CommandBarControls Controls { get; } = new CommandBarControls();

        /// <summary>
        /// Id is ignored here, unlike Office, where FindControl also matches a control's ID.
        /// </summary>
        public CommandBarControl FindControl(object Type = null, object Id = null, object Tag = null, object Visible = null, object Recursive = null) =>
            Controls.Find(Type as MsoControlType?, Tag as string, Visible as bool? ?? false, Recursive as bool? ?? false);
    }

    public class CommandBarControls : IEnumerable
    {
        private readonly List<CommandBarControl> list = new List<CommandBarControl>();

        public int Count => list.Count;
        /// <summary>
        /// Index must convert to an int here; Office also accepts a control's caption as the index,
        /// which throws FormatException in this stub.
        /// </summary>
        public CommandBarControl this[object Index] => list[Convert.ToInt32(Index) - 1];
        public IEnumerator GetEnumerator() => list.ToArray().GetEnumerator();

        /// <summary>Before is the 1-based position; a popup is returned as CommandBarPopup, anything else as CommandBarButton.</summary>
        public CommandBarControl Add(object Type = null, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
        {
            // Id, Parameter and Temporary are ignored, unlike Office, where an Id adds that
            // built-in control; any type other than a popup becomes a plain button here.
            CommandBarControl c = Type is MsoControlType t && t == MsoControlType.msoControlPopup ? new CommandBarPopup() : (CommandBarControl)new CommandBarButton();
            c.owner = this;
            int before = Before is int b ? Math.Min(Math.Max(b, 1), list.Count + 1) : list.Count + 1;
            list.Insert(before - 1, c);
            return c;
        }

        internal void Remove(CommandBarControl c) => list.Remove(c);

        internal CommandBarControl Find(MsoControlType? type, string tag, bool visibleOnly, bool recursive)
        {
            foreach (CommandBarControl c in list.Where(c => !visibleOnly || c.Visible))
            {
                if ((type == null || c.Type == type) && (tag == null || c.Tag == tag))
                    return c;
                if (recursive && c is CommandBarPopup p && p.Controls.Find(type, tag, visibleOnly, true) is CommandBarControl found)
                    return found;
            }
            return null;
        }
    }

    public abstract class CommandBarControl
    {
        internal CommandBarControls owner;

        public abstract MsoControlType Type { get; }
        public string Caption { get; set; } = "";
        public string Tag { get; set; } = "";
        public string TooltipText { get; set; } = "";
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
        public void Delete(object Temporary = null) => owner?.Remove(this);
    }

    public class CommandBarButton : CommandBarControl
    {
        private static readonly List<CommandBarButton> all = new List<CommandBarButton>();

        public CommandBarButton() { lock (all) all.Add(this); }

        public override MsoControlType Type => MsoControlType.msoControlButton;
        public MsoButtonStyle Style { get; set; }
        public IPictureDisp Picture { get; set; }
        public event _CommandBarButtonEvents_ClickEventHandler Click;

        /// <summary>Clicks the button: as in Office, raises Click on every button with its Tag (on itself alone when it has none).</summary>
        public void Execute()
        {
            bool cancelDefault = false;
            List<CommandBarButton> sharing;
            lock (all) sharing = all.Where(b => b == this || (Tag != "" && b.Tag == Tag)).ToList();
            foreach (CommandBarButton b in sharing)
                b.Click?.Invoke(this, ref cancelDefault);
        }
    }

    public class CommandBarPopup : CommandBarControl
    {
        public override MsoControlType Type => MsoControlType.msoControlPopup;
        public CommandBarControls Controls { get; } = new CommandBarControls();
    }
}
