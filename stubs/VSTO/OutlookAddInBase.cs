// Stand-in for the VSTO runtime's Outlook add-in base (Microsoft.Office.Tools.Outlook): the
// lifecycle that the generated ThisAddIn overrides, the factory of its task panes and ribbons, and
// the form-region bases (no form regions exist here). The Host* members are the host's side:
// what Outlook and the VSTO loader do to start and stop the add-in.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace Microsoft.Office.Tools.Outlook
{
    public class OutlookAddInBase
    {
        private readonly IServiceProvider serviceProvider;

        protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            this.serviceProvider = serviceProvider;
        }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        /// <summary>
        /// No cached data here: always null.
        /// </summary>
        protected ICachedDataHost DataHost
        {
            get { return null; }
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void InitializeDataBindings()
        {
        }

        protected virtual void FinishInitialization()
        {
        }

        protected virtual void OnStartup()
        {
            Startup?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnShutdown()
        {
            Shutdown?.Invoke(this, EventArgs.Empty);
        }

        protected virtual object RequestComAddInAutomationService()
        {
            return null;
        }

        /// <summary>
        /// The host object of that type, as the host's service provider gives it.
        /// </summary>
        protected T GetHostItem<T>(Type type, string primaryCookie)
        {
            return (T)serviceProvider.GetService(type);
        }

        /// <summary>
        /// The window that a task pane added without a window belongs to: the active explorer.
        /// </summary>
        internal object ActiveWindow()
        {
            return (serviceProvider?.GetService(typeof(global::Microsoft.Office.Interop.Outlook.Application)) as global::Microsoft.Office.Interop.Outlook.Application)?.ActiveExplorer();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public IList<IFormRegion> GetFormRegions()
        {
            return new List<IFormRegion>();
        }

        /// <summary>
        /// The form regions of one window, in a new collection of the given type (built with its
        /// IList&lt;IFormRegion&gt; constructor). No form regions exist here, so it is empty.
        /// </summary>
        public object GetFormRegions(object window, Type collectionType)
        {
            return Activator.CreateInstance(collectionType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { GetFormRegions() }, null);
        }

        #region Host's side

        /// <summary>
        /// Host: the first step of loading the add-in (Initialize, then InitializeDataBindings).
        /// The host opens the explorer's ribbons after it and then calls HostFinishInitialization.
        /// </summary>
        public void HostInitialize()
        {
            Initialize();
            InitializeDataBindings();
        }

        /// <summary>
        /// Host: the last step of loading the add-in (FinishInitialization, which raises Startup).
        /// </summary>
        public void HostFinishInitialization()
        {
            FinishInitialization();
        }

        /// <summary>
        /// Host: unloading the add-in (OnShutdown, which raises Shutdown).
        /// </summary>
        public void HostShutdown()
        {
            OnShutdown();
        }

        /// <summary>
        /// Host: the ribbon classes of an add-in assembly (every concrete RibbonBase subclass).
        /// </summary>
        public static IList<Type> RibbonTypes(Assembly addIn)
        {
            return addIn.GetTypes().Where(t => !t.IsAbstract && typeof(RibbonBase).IsAssignableFrom(t)).ToList();
        }

        #endregion
    }

    public class Factory
    {
        private readonly RibbonFactory ribbonFactory = new RibbonFactory();

        public RibbonFactory GetRibbonFactory()
        {
            return ribbonFactory;
        }

        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider hostContext, string primaryCookie, string identifier, string name, object owner)
        {
            return new CustomTaskPaneCollection(owner as OutlookAddInBase);
        }
    }

    public interface IFormRegion
    {
    }

    public class FormRegionCollectionBase : ReadOnlyCollection<IFormRegion>
    {
        public FormRegionCollectionBase(IList<IFormRegion> list) : base(list)
        {
        }
    }
}
