namespace Forooshgah.Common
{
    /// <summary>Makes the log id written before each log message from its code.</summary>
    public class LogEnumManger
    {
        public static LogEnumManger Instance { get; } = new LogEnumManger();

        public string ExceptionLogIDCreator(LogExceptionID id) => ((int)id).ToString();

        public string InformationLogIDCreator(LogInfoID id) => ((int)id).ToString();
    }
}
