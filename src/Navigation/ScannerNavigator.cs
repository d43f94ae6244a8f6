/*
 * Answers ShowThreatsPage on every read by asking UiUtils whether the scan service's last scan
 * completed with threats detected.
 */
using PelvaZo.Extensions;
using PelvaZo.Services.Interfaces;

namespace PelvaZo.Navigation
{
    public class ScannerNavigator : IScannerNavigator
    {
        private readonly IScanService _scanService;

        public ScannerNavigator(IScanService scanService)
        {
            _scanService = scanService;
        }

        public bool ShowThreatsPage => UiUtils.ShowScanThreatView(_scanService);
    }
}
