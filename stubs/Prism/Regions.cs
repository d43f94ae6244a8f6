// Stand-in for Prism's regions (Prism.Wpf is not served by the package registry): named regions
// that show one active view, and navigation that creates or reuses views and tells their view
// models. The view factory is handed in by the application.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prism.Common;

namespace Prism.Regions
{
    public class NavigationParameters : ParametersBase
    {
    }

    public class NavigationContext
    {
        public NavigationContext(NavigationParameters parameters)
        {
            Parameters = parameters ?? new NavigationParameters();
        }

        public NavigationParameters Parameters { get; }
    }

    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);

        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public interface IRegionMemberLifetime
    {
        bool KeepAlive { get; }
    }

    /// <summary>
    /// KeepAlive = false on a view class drops the view from its region when it is left.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RegionMemberLifetimeAttribute : Attribute
    {
        public bool KeepAlive { get; set; } = true;
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        void RequestNavigate(string regionName, string target);

        void RequestNavigate(string regionName, string target, NavigationParameters navigationParameters);
    }

    public interface IRegionCollection
    {
        IRegion this[string regionName] { get; }

        bool ContainsRegionWithName(string regionName);

        bool Remove(string regionName);
    }

    public interface IRegion
    {
        IEnumerable<object> ActiveViews { get; }

        void Deactivate(object view);

        void Remove(object view);
    }

    /// <summary>
    /// Creates the view registered under a navigation name, with its view model.
    /// </summary>
    public delegate (object View, object ViewModel) ViewFactory(string name);

    public class RegionManager : IRegionManager, IRegionCollection
    {
        private readonly Dictionary<string, Region> _regions = new();
        private readonly ViewFactory _viewFactory;

        public RegionManager(ViewFactory viewFactory)
        {
            _viewFactory = viewFactory;
        }

        public IRegionCollection Regions => this;

        /// <summary>
        /// A region is made on first use, by navigation or by the view that hosts it.
        /// </summary>
        public IRegion this[string regionName] => GetRegion(regionName);

        public bool ContainsRegionWithName(string regionName) => _regions.ContainsKey(regionName);

        public bool Remove(string regionName) => _regions.Remove(regionName);

        public Region GetRegion(string regionName)
        {
            if (!_regions.TryGetValue(regionName, out var region))
            {
                region = new Region(_viewFactory);
                _regions.Add(regionName, region);
            }

            return region;
        }

        public void RequestNavigate(string regionName, string target) => RequestNavigate(regionName, target, null);

        public void RequestNavigate(string regionName, string target, NavigationParameters navigationParameters)
        {
            GetRegion(regionName).RequestNavigate(target, navigationParameters);
        }
    }

    public class Region : IRegion
    {
        private readonly List<(object View, object ViewModel)> _views = new();
        private readonly ViewFactory _viewFactory;
        private object _activeView;

        public Region(ViewFactory viewFactory)
        {
            _viewFactory = viewFactory;
        }

        public event EventHandler ActiveViewsChanged;

        public IEnumerable<object> ActiveViews => _activeView == null ? Array.Empty<object>() : new[] { _activeView };

        /// <summary>
        /// Reuses a view of the target's name whose view model accepts the navigation, else creates
        /// one. The view it replaces is told first, and dropped unless it is kept alive.
        /// </summary>
        public void RequestNavigate(string target, NavigationParameters navigationParameters)
        {
            var context = new NavigationContext(navigationParameters);
            var previous = _views.FirstOrDefault(v => v.View == _activeView);
            (previous.ViewModel as INavigationAware)?.OnNavigatedFrom(context);

            var next = _views.FirstOrDefault(v => v.View.GetType().Name == target
                                                  && (v.ViewModel as INavigationAware)?.IsNavigationTarget(context) != false);
            if (next.View == null)
            {
                next = _viewFactory(target);
                _views.Add(next);
            }

            if (previous.View != null && previous.View != next.View && !KeepAlive(previous))
                _views.Remove(previous);

            SetActiveView(next.View);
            (next.ViewModel as INavigationAware)?.OnNavigatedTo(context);
        }

        public void Deactivate(object view)
        {
            if (view != _activeView)
                return;

            var entry = _views.FirstOrDefault(v => v.View == view);
            if (!KeepAlive(entry))
                _views.Remove(entry);
            SetActiveView(null);
        }

        public void Remove(object view)
        {
            _views.RemoveAll(v => v.View == view);
            if (view == _activeView)
                SetActiveView(null);
        }

        private static bool KeepAlive((object View, object ViewModel) entry) =>
            (entry.ViewModel as IRegionMemberLifetime)?.KeepAlive
            ?? entry.View.GetType().GetCustomAttribute<RegionMemberLifetimeAttribute>()?.KeepAlive
            ?? true;

        private void SetActiveView(object view)
        {
            _activeView = view;
            ActiveViewsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
