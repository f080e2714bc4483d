using System;
using log4net;

namespace CommonUtils
{
    /// <summary>
    /// A named error log that writes through a log4net logger. A Log made with enabled false
    /// writes nothing.
    /// </summary>
    public class Log
    {
        private readonly ILog _logger;
        private readonly bool _enabled;

        public Log(string name)
            : this(name, true, Log4netWrapper.Default)
        {
        }

        public Log(string name, bool enabled, Log4netWrapper wrapper)
        {
            _logger = wrapper.GetLogger(name);
            _enabled = enabled;
        }

        public void E(string message)
        {
            if (_enabled)
                _logger.Error(message);
        }

        public void E(string format, params object[] args)
        {
            if (_enabled)
                _logger.ErrorFormat(format, args);
        }

        public void E(Exception ex)
        {
            if (_enabled)
                _logger.Error(ex);
        }
    }
}
