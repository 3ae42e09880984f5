// Stand-in for part of the VSTO runtime (Microsoft.VisualStudio.Tools.Applications.Runtime): the
// attribute that marks the add-in's startup class, and the type of the add-in's cached-data host,
// of which there is none here (OutlookAddInBase.DataHost is null).
using System;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int index)
        {
        }
    }

    public interface ICachedDataHost
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        void StartCaching(object hostItem, string memberName);
        void StopCaching(object hostItem, string memberName);
        bool IsCached(object hostItem, string memberName);
        bool NeedsFill(object hostItem, string memberName);
    }
}
