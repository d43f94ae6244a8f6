// Stand-in for the WPF parts of Prism (Prism.Wpf is not served by the package registry): the host
// that shows a region's active view in a ContentControl, and the dialog service's modal window.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Prism.Services.Dialogs;

namespace Prism.Regions
{
    /// <summary>
    /// RegionHost.RegionName="name" on a ContentControl shows that region's active view in it
    /// while the control is loaded. The region lives as long as its host: it is taken on Loaded
    /// and leaves the RegionManager on Unloaded, so the next navigation or host starts a fresh one.
    /// </summary>
    public static class RegionHost
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionHost), new PropertyMetadata(null, OnRegionNameChanged));

        public static RegionManager RegionManager { get; set; }

        public static string GetRegionName(DependencyObject element) => (string)element.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject element, string value) => element.SetValue(RegionNameProperty, value);

        private static void OnRegionNameChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (element is not ContentControl host || RegionManager == null)
                return;

            var name = (string)e.NewValue;
            Region region = null;
            void Show(object sender, EventArgs args) => host.Content = region.ActiveViews.FirstOrDefault();

            host.Loaded += (_, _) =>
            {
                region = RegionManager.GetRegion(name);
                region.ActiveViewsChanged += Show;
                Show(region, EventArgs.Empty);
            };
            host.Unloaded += (_, _) =>
            {
                region.ActiveViewsChanged -= Show;
                host.Content = null;
                if (RegionManager.ContainsRegionWithName(name) && RegionManager.GetRegion(name) == region)
                    RegionManager.Remove(name);
            };
        }
    }
}

namespace Prism.Services.Dialogs
{
    /// <summary>
    /// Shows the dialog view registered under a name in a modal window over the main window.
    /// </summary>
    public class DialogService : IDialogService
    {
        private readonly Prism.Regions.ViewFactory _viewFactory;

        public DialogService(Prism.Regions.ViewFactory viewFactory)
        {
            _viewFactory = viewFactory;
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            var (view, viewModel) = _viewFactory(name);
            var dialog = viewModel as IDialogAware;
            var window = new Window
            {
                Content = view,
                Owner = Application.Current.MainWindow,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            IDialogResult result = new DialogResult(ButtonResult.None);

            if (dialog != null)
            {
                dialog.RequestClose += r =>
                {
                    result = r;
                    window.Close();
                };
                window.Closed += (_, _) => dialog.OnDialogClosed();
                dialog.OnDialogOpened(parameters);
                window.Title = dialog.Title;
            }

            window.ShowDialog();
            callback?.Invoke(result);
        }
    }
}
