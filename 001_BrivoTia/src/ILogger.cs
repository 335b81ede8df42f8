/*
 * Defines log levels ordered None, Error, Info and Debug, and a logger that sets its level and
 * logs text, items or exceptions.
 */
using System;

using BrivoTia.Models;

namespace BrivoTia
{
    public enum LogLevel
    {
        None,
        Error,
        Info,
        Debug
    }
}

namespace BrivoTia.Services
{
    public interface ILogger
    {
        void SetLogLevel(LogLevel level);
        void Log(LogLevel level, string argument, string msg);
        void Log(LogLevel level, string argument, Item item);
        void Log(LogLevel level, Exception exception);
    }
}
