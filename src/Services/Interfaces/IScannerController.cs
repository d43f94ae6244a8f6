/*
 * Gives the last scan time as a nullable value.
 */
using System;

namespace PelvaZo.Services.Interfaces
{
    public interface IScannerController
    {
        DateTime? GetLastScanTime();
    }
}
