/*
 * Reports the current scan state and the number of detected threats.
 */
using PelvaZo.Services.Enums;

namespace PelvaZo.Services.Interfaces
{
    public interface IScanService
    {
        ScanState ScanState { get; }

        int ThreatsDetected { get; }
    }
}
