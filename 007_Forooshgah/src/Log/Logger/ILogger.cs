/*
 * Three write methods, one per severity, each taking a LogData value.
 */
namespace Forooshgah.Log.Logger
{
    public interface ILogger
    {
        void LogInfo(LogData value);
        void LogError(LogData value);
        void LogWarning(LogData value);
    }
}
