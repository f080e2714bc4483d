using log4net;
using log4net.Config;
using log4net.Repository;

namespace CommonUtils
{
    /// <summary>
    /// Hands out log4net loggers from a repository of this library's own, so that a host's own
    /// log4net set-up is left alone. Default logs to the console with no config file.
    /// </summary>
    public class Log4netWrapper
    {
        public static readonly Log4netWrapper Default = new Log4netWrapper(typeof(Log4netWrapper).FullName);

        private readonly ILoggerRepository _repository;

        private Log4netWrapper(string repositoryName)
        {
            _repository = LogManager.CreateRepository(repositoryName);
            BasicConfigurator.Configure(_repository);
        }

        public ILog GetLogger(string name)
        {
            return LogManager.GetLogger(_repository.Name, name);
        }
    }
}
