/*
 * Shared enums for pen models, three-valued requirement settings and the stages a flashing run
 * reports.
 */
namespace ProductionFlashing
{
    public enum PenType
    {
        Unknown,
        PulsePen,
        ChameleonPen,
        Beetle,
        Cayenne,
    }

    public enum Require_Type { Optional, Required, Disabled }

    /// <summary>
    /// Declaration order fixes each value's integer, so inserting a member shifts every value after
    /// it.
    /// </summary>
    public enum ProcessState
    {
        None,   // no step taken yet
        Ready,  // updater made, waiting for its first step
        Init,
        DFUDetaching,
        DFUDetached,
        DFUDownloading,
        DFUDownloaded,
        MasterReset,
        InstallApps,
        Verification,
        Finished,
        AppInstallRunning,
        AppInstallDone,
        Error
    };
}
