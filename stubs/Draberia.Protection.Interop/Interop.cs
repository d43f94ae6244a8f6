// Stand-in for the Draberia protection service's COM interop assembly, which this machine cannot
// have: the enums the client reads, with the members it uses.
namespace Draberia.Protection.Interop
{
    public enum _LicenseStateEnum
    {
        LicenseStateNone,
        LicenseStateTrial,
        LicenseStateTrialExpired,
        LicenseStateExpiring,
        LicenseStateExpired,
        LicenseStateDead
    }

    public enum _LicenseModule
    {
        LicenseModule_AntiMalware
    }

    public enum _ScanPhase
    {
    }
}
