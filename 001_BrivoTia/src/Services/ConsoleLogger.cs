using System;
using BrivoTia.Models;
using Xamarin.Forms;

[assembly: Dependency(typeof(BrivoTia.Services.ConsoleLogger))]
namespace BrivoTia.Services
{
    /// <summary>
    /// Writes level, argument and message to the console, up to the level set (Debug by default);
    /// LogLevel None writes nothing.
    /// </summary>
    public class ConsoleLogger : ILogger
    {
        private LogLevel _level = LogLevel.Debug;

        public void SetLogLevel(LogLevel level)
        {
            _level = level;
        }

        public void Log(LogLevel level, string argument, string msg)
        {
            if (level != LogLevel.None && level <= _level)
                Console.WriteLine($"[{level}] {argument}: {msg}");
        }

        public void Log(LogLevel level, string argument, Item item)
        {
            Log(level, argument, item?.Id + " " + item?.Text);
        }

        public void Log(LogLevel level, Exception exception)
        {
            Log(level, exception.GetType().Name, exception.ToString());
        }
    }
}
