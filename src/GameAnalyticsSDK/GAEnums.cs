/*
 * Enums used with GameAnalyticsSDK calls; each begins with Undefined, so an unset field of any of
 * these types reads as Undefined.
 */
namespace GameAnalyticsSDK
{
    public enum GAErrorSeverity
    {
        Undefined,
        Debug,
        Info,
        Warning,
        Error,
        Critical,
    }

    public enum GAGender
    {
        Undefined,
        male,
        female,
    }

    public enum GAProgressionStatus
    {
        Undefined,
        Start,
        Complete,
        Fail,
    }

    public enum GAResourceFlowType
    {
        Undefined,
        Source,
        Sink,
    }
}
