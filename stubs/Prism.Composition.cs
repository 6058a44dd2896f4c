// Stand-in for Prism 5's Microsoft.Practices.Prism.Logging, .Modularity and .Regions (not served
// here): only the members the module and the start call, written from their callers.
using System;

namespace Microsoft.Practices.Prism.Logging
{
    public enum Category
    {
        Debug,
        Exception,
        Info,
        Warn
    }

    public enum Priority
    {
        None,
        High,
        Medium,
        Low
    }

    public interface ILoggerFacade
    {
        void Log(string message, Category category, Priority priority);
    }
}

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ModuleAttribute : Attribute
    {
        public string ModuleName { get; set; }
    }

    /// <summary>
    /// Names a module that must be initialized before the attributed one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ModuleDependencyAttribute : Attribute
    {
        public ModuleDependencyAttribute(string moduleName)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; }
    }
}

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// RegisterViewWithRegion creates the view when the region is shown; AddToRegion adds a view
    /// at once.
    /// </summary>
    public interface IRegionManager
    {
        IRegionManager AddToRegion(string regionName, object view);

        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
    }

    public interface IRegionMemberLifetime
    {
        bool KeepAlive { get; }
    }
}
