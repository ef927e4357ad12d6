/*
 * Holds one console log entry: its level, a time string, the message text and an optional stack
 * trace. All four fields are set once in the constructor and are only read through getter
 * properties, so an entry does not change after it is built.
 */
namespace Beldavik.Console
{
    /// <summary>
    /// ログを格納します
    /// </summary>
    /// <remarks>
    /// メッセージ + (あれば)スタックトレースの簡単な構造です
    /// </remarks>
    public class LogMessage
    {
        private LogLevel m_logLevel;
        private string m_time;
        private string m_message;
        private string m_stackTrace;
        
        /// <summary>
        /// Leaves both time and stack trace as string.Empty rather than null, chaining to the
        /// four-argument constructor just as the three-argument one does.
        /// </summary>
        public LogMessage(LogLevel logLevel, string message) : this(logLevel, string.Empty, message, string.Empty)
        {
        }
        
        public LogMessage(LogLevel logLevel, string time, string message) : this(logLevel, time, message, string.Empty)
        {
        }
        
        /// <summary>
        /// Stores the arguments unchecked, so a null passed here is returned as is by the matching
        /// property.
        /// </summary>
        public LogMessage(LogLevel logLevel, string time, string message, string stackTrace)
        {
            m_logLevel = logLevel;
            m_time = time;
            m_message = message;
            m_stackTrace = stackTrace;
        }

        /// <summary>
        /// ログレベル
        /// </summary>
        public LogLevel LogLevel
        {
            get
            {
                return m_logLevel;
            }
        }

        /// <summary>
        /// ログの出力時間
        /// </summary>
        public string Time
        {
            get
            {
                return m_time;
            }
        }

        /// <summary>
        /// メッセージ
        /// </summary>
        public string Message
        {
            get
            {
                return m_message;
            }
        }

        /// <summary>
        /// スタックトレース
        /// </summary>
        public string StackTrace
        {
            get
            {
                return m_stackTrace;
            }
        }
    }
}
