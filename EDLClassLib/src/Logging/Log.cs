using System.Windows.Media;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace EDLClassLib.Logging
{
  /// <summary>
  /// The programs' log on NLog: one logger, whose file InitLogging points at a new path.
  /// </summary>
  public static class Log
  {
    /// <summary>
    /// Null until Init or InitLogging has run.
    /// </summary>
    public static Logger logger;

    /// <summary>
    /// Creates the logger with the configuration NLog found (none logs nothing).
    /// </summary>
    public static void Init()
    {
      logger = LogManager.GetLogger("Log");
    }

    /// <summary>
    /// Sends every level of the log to a new file at path, replacing the previous file target.
    /// </summary>
    public static void InitLogging(string path)
    {
      LoggingConfiguration config = LogManager.Configuration ?? new LoggingConfiguration();
      FileTarget file = new FileTarget("logfile")
      {
        FileName = path,
        Layout = "${longdate} ${level:uppercase=true} ${message}",
        KeepFileOpen = false
      };
      config.RemoveTarget("logfile");
      config.AddRule(LogLevel.Trace, LogLevel.Fatal, file);
      LogManager.Configuration = config;
      logger = LogManager.GetLogger("Log");
    }

    /// <summary>
    /// The colour a line of the given level is shown in.
    /// </summary>
    public static Brush TextColour(LogLevel level)
    {
      if (level >= LogLevel.Error)
      {
        return Brushes.Red;
      }
      if (level == LogLevel.Warn)
      {
        return Brushes.DarkOrange;
      }
      if (level == LogLevel.Info)
      {
        return Brushes.Black;
      }
      return Brushes.Gray;
    }
  }
}
