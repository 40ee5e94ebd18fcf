// Stand-in for the outside config library's notification priority (outside code); the parts spell
// some levels several ways, so those names share one value.
namespace Components.UI.Config
{
    public enum PriorityLevel
    {
        DEBUG,
        Trace = DEBUG,
        VERYLOW,
        Low,
        Priority_Low = Low,
        INFO,
        CUSTOM,
        Medium,
        MEDIUM = Medium,
        Priority_Medium = Medium,
        WARNING = Medium,
        Warning = Medium,
        High,
        HIGH = High,
        Priority_High = High,
        ERROR = High,
        Error = High,
        Critical,
        Urgent = Critical,
        SUPER,
        DevelopmentError
    }
}
