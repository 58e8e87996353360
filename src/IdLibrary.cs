/*
 * Holds shared constants and helpers: default database connection settings, a log-depth enum, a
 * three-way result code, and a check of whether a given NLog level would be written by a logger.
 */
using System;
using System.IO;
using System.Text;
using System.IO.Compression;
using NLog;

namespace WpfGameLib {


  // ---------------------------------------------
  // ------------------ IdLibrary ----------------
  // ---------------------------------------------
  [Serializable()]
  public class IdLibrary {
    public const string DEFT_DBNAME = "OfficeDemo";
    public const string DEFT_USERID = "OfficeDemoUser";
    public const string DEFT_USERPASSWORD = "<db-password>";

    /// <summary>
    /// Reports UTF-8 as its encoding, so an XmlWriter over it declares utf-8 rather than the
    /// default utf-16.
    /// </summary>
    public class Utf8StringWriter : StringWriter {
      public override Encoding Encoding { get { return Encoding.UTF8; } }
    }

    public static string CLASS_NAME = typeof(IdLibrary).ToString();
    static Logger logger = LogManager.GetCurrentClassLogger();

    public enum LogDocDepth {
      MAX, FULL, MODERATE, MINIMUM
    }

    // tristate result
    public enum TriResult { SUCCESS, NOTFOUND, FAIL };

    /// <summary>
    /// NOTFOUND counts as an error as well as FAIL.
    /// </summary>
    public static bool AnyIdError(TriResult aResult) {
      if(aResult != TriResult.SUCCESS) return true;
      return false;
    }

    /// <summary>
    /// Error and Fatal return true whatever the logger's configuration; lower levels follow its
    /// enabled flags, and any other level, such as Off, returns false.
    /// </summary>
    public static bool WithinLoggerLevel(Logger aLogger, LogLevel aLevel) {
      if(aLevel == LogLevel.Trace && aLogger.IsTraceEnabled) return true;
      if(aLevel == LogLevel.Debug && aLogger.IsDebugEnabled) return true;
      if(aLevel == LogLevel.Info && aLogger.IsInfoEnabled) return true;
      if(aLevel == LogLevel.Warn && aLogger.IsWarnEnabled) return true;
      if(aLevel == LogLevel.Error || aLevel == LogLevel.Fatal) return true; // always do Error or worse
      return false;
    }

  }
}
