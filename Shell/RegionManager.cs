using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Melradex.Software.Cad.SheetMetal.DataEditor.Shell
{
    /// <summary>
    /// Keeps the views of each region by name. A registered view type is created by the container
    /// when the main window shows the region; an added view is kept as it is.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        private readonly IUnityContainer container;
        private readonly Dictionary<string, List<object>> regions = new Dictionary<string, List<object>>();

        public RegionManager(IUnityContainer container)
        {
            this.container = container;
        }

        public IRegionManager AddToRegion(string regionName, object view)
        {
            GetRegion(regionName).Add(view);
            return this;
        }

        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            GetRegion(regionName).Add(viewType);
            return this;
        }

        /// <summary>
        /// The views of a region; registered types are resolved now, once.
        /// </summary>
        public IList<object> GetViews(string regionName)
        {
            var region = GetRegion(regionName);
            for (var index = 0; index < region.Count; index++)
            {
                var viewType = region[index] as Type;
                if (viewType != null)
                {
                    region[index] = container.Resolve(viewType, null);
                }
            }

            return region.ToList();
        }

        private List<object> GetRegion(string regionName)
        {
            List<object> region;
            if (!regions.TryGetValue(regionName, out region))
            {
                region = new List<object>();
                regions.Add(regionName, region);
            }

            return region;
        }
    }
}
