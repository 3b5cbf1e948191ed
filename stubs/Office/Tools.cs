// Stand-in for the VSTO runtime (Microsoft.Office.Tools*, Microsoft.VisualStudio.Tools.Applications.Runtime): add-in base, factory and task panes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    /// <summary>
    /// Imitates the VSTO runtime with plain in-memory classes: AddInBase forwards each IEntryPoint
    /// call to an overridable method, and FinishInitialization raises Startup. The Outlook Factory
    /// keeps the CustomTaskPaneCollection it creates, so the host side can later read that
    /// collection's panes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int index) { }
    }

    public interface ICachedDataProvider
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        void StartCaching(object hostItem, string memberName);
        void StopCaching(object hostItem, string memberName);
        bool IsCached(object hostItem, string memberName);
        bool NeedsFill(object hostItem, string memberName);
    }

    /// <summary>What the host calls, in this order: Initialize, InitializeDataBindings, CreateRibbonExtensibilityObject, FinishInitialization (Startup); OnShutdown at the end.</summary>
    public interface IEntryPoint
    {
        void Initialize();
        void InitializeDataBindings();
        IRibbonExtensibility CreateRibbonExtensibilityObject();
        void FinishInitialization();
        void OnShutdown();
    }
}

namespace Microsoft.Office.Tools
{
    public abstract class AddInBase : IEntryPoint
    {
        private readonly IServiceProvider serviceProvider;

        protected AddInBase(IServiceProvider serviceProvider) => this.serviceProvider = serviceProvider;

        public event EventHandler Startup;
        public event EventHandler Shutdown;
        public ICachedDataProvider DataHost => serviceProvider?.GetService(typeof(ICachedDataProvider)) as ICachedDataProvider;

        /// <summary>The host's service provider hands out host items (the Outlook Application) by type.</summary>
        protected T GetHostItem<T>(Type type, string primaryCookie) => (T)serviceProvider.GetService(type);

        protected virtual void Initialize() { }
        protected virtual void InitializeDataBindings() { }
        protected virtual void FinishInitialization() => OnStartup();
        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject() => null;
        protected virtual void OnStartup() => Startup?.Invoke(this, EventArgs.Empty);
        protected virtual void OnShutdown() => Shutdown?.Invoke(this, EventArgs.Empty);
        public void BeginInit() { }
        public void EndInit() { }

        void IEntryPoint.Initialize() => Initialize();
        void IEntryPoint.InitializeDataBindings() => InitializeDataBindings();
        IRibbonExtensibility IEntryPoint.CreateRibbonExtensibilityObject() => CreateRibbonExtensibilityObject();
        void IEntryPoint.FinishInitialization() => FinishInitialization();
        void IEntryPoint.OnShutdown() => OnShutdown();
    }

    /// <summary>Thread-safe: the add-in removes panes from worker threads; the host shows the visible ones.</summary>
    public class CustomTaskPaneCollection : IEnumerable<CustomTaskPane>, IDisposable
    {
        private readonly List<CustomTaskPane> list = new List<CustomTaskPane>();

        public int Count { get { lock (list) return list.Count; } }
        public CustomTaskPane this[int Index] { get { lock (list) return list[Index]; } }

        public CustomTaskPane Add(UserControl control, string title)
        {
            var pane = new CustomTaskPane(control, title);
            lock (list) list.Add(pane);
            return pane;
        }

        public bool Remove(CustomTaskPane customTaskPane) { lock (list) return list.Remove(customTaskPane); }
        public IEnumerator<CustomTaskPane> GetEnumerator() { lock (list) return new List<CustomTaskPane>(list).GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void BeginInit() { }
        public void EndInit() { }
        public void Dispose() { lock (list) list.Clear(); }
    }

    public class CustomTaskPane
    {
        public CustomTaskPane(UserControl control, string title)
        {
            Control = control;
            Title = title;
        }

        public UserControl Control { get; }
        public string Title { get; }
        public bool Visible { get; set; }
        public int Width { get; set; } = 300;
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    public class OutlookAddInBase : AddInBase
    {
        public OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier) : base(serviceProvider) { }
    }

    public class Factory
    {
        /// <summary>Host side: the collection handed to the add-in, whose visible panes the host shows.</summary>
        public CustomTaskPaneCollection CustomTaskPanes { get; private set; }

        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(object hostItemProvider, IServiceProvider serviceProvider, string primaryCookie, string identifier, object containerComponent) => CustomTaskPanes = new CustomTaskPaneCollection();
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public interface RibbonFactory { }
}
