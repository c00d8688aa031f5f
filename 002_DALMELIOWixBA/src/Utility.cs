/*
 * Declares enumerations for installation progress stages, detected package states, and numbered
 * error codes.
 */
namespace DALMELIO.WixBA
{
    public enum InstallationState
    {
        Initializing,
        Detecting,
        Waiting,
        Planning,
        Applying,
        Applied,
        Failed,
    }
    public enum DetectionState
    {
        Absent,
        Present,
        Newer,
    }
    public enum Error
    {
        UserCancelled = 1223,
       
    }
}
