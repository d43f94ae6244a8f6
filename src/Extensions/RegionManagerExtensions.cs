/*
 * Removes every active view of a named region, and does nothing when no region has that name.
 */
using System.Linq;
using Prism.Regions;

namespace PelvaZo.Extensions
{
    public static class RegionManagerExtensions
    {
        public static void RemoveActiveViewByRegionName(this IRegionManager regionManager, string regionName)
        {
            if (!regionManager.Regions.ContainsRegionWithName(regionName))
                return;

            var region = regionManager.Regions[regionName];
            // ToList takes a copy first, since removing views changes the ActiveViews collection
            // being looped over.
            foreach (var view in region.ActiveViews.ToList())
                region.Remove(view);
        }
    }
}
