/*
 * Adapts Caliburn.Micro's ILog to NLog, passing each call to an NLog logger named after the type
 * it logs for.
 */
using System;
using Caliburn.Micro;
using NLog;

namespace QuataTix.Infrastructure
{
    /// <summary>
    /// Логирование Caliburn.
    /// </summary>
    internal class NLogCaliburnLogger : ILog
    {
        private readonly Logger _innerLogger;

        public NLogCaliburnLogger(Type type)
        {
            // type.Name has no namespace, so classes with the same name in different namespaces
            // share one logger.
            _innerLogger = NLog.LogManager.GetLogger(type.Name);
        }

        public void Error(Exception exception)
        {
            _innerLogger.Error(exception, exception.Message);
        }

        public void Info(string format, params object[] args)
        {
            _innerLogger.Info(format, args);
        }

        public void Warn(string format, params object[] args)
        {
            _innerLogger.Warn(format, args);
        }
    }
}
