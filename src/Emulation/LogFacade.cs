/*
 * Routes script log calls to one shared log4net logger named after LogFacade. Each message is
 * turned into text first, and null becomes an empty string.
 */
using System;
using log4net;

namespace ECMCommander.Scripting.JavaClient.Emulation
{
    public class LogFacade
    {
        private static readonly ILog s_log = LogManager.GetLogger(typeof(LogFacade));

        public void debug(object message) => s_log.Debug(Convert.ToString(message));

        public void error(object message) => s_log.Error(Convert.ToString(message));

        public void info(object message) => s_log.Info(Convert.ToString(message));

        public void warn(object message) => s_log.Warn(Convert.ToString(message));

        /// <summary>
        /// log writes at info level.
        /// </summary>
        public void log(object message) => info(message);
    }
}
