/*
 * Checks that WithinLoggerLevel always passes Error and Fatal but passes lower levels only when
 * the logger's configuration enables them. It also checks that AnyIdError treats every TriResult
 * except SUCCESS as an error.
 */
using NLog;
using NLog.Config;
using NLog.Targets;
using WpfGameLib;
using Xunit;

// The sound tests share NLog's configuration and the Tester() file in the working folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WpfGameLib.Tests
{
    public class IdLibraryTests
    {
        [Fact]
        public void WithinLoggerLevel_PassesErrorAlwaysAndLowerLevelsOnlyWhenEnabled()
        {
            // A private LogFactory keeps this test apart from the global LogManager configuration
            // that the sound tests replace.
            LogFactory factory = new LogFactory();
            Logger logger = factory.GetLogger("switchedOff");
            Assert.True(IdLibrary.WithinLoggerLevel(logger, LogLevel.Error));
            Assert.True(IdLibrary.WithinLoggerLevel(logger, LogLevel.Fatal));
            // The factory has no configuration yet, so Debug is off, while Error and Fatal still
            // pass and Off never does.
            Assert.False(IdLibrary.WithinLoggerLevel(logger, LogLevel.Debug));
            Assert.False(IdLibrary.WithinLoggerLevel(logger, LogLevel.Off));

            LoggingConfiguration config = new LoggingConfiguration();
            config.AddRule(LogLevel.Debug, LogLevel.Fatal, new NullTarget());
            // Assigning the configuration takes effect on the logger obtained earlier: Debug now
            // passes, but Trace is below the rule's minimum.
            factory.Configuration = config;
            Assert.True(IdLibrary.WithinLoggerLevel(logger, LogLevel.Debug));
            Assert.False(IdLibrary.WithinLoggerLevel(logger, LogLevel.Trace));
        }

        [Fact]
        public void AnyIdError_CountsNotFoundAndFailAsErrors()
        {
            Assert.False(IdLibrary.AnyIdError(IdLibrary.TriResult.SUCCESS));
            Assert.True(IdLibrary.AnyIdError(IdLibrary.TriResult.NOTFOUND));
            Assert.True(IdLibrary.AnyIdError(IdLibrary.TriResult.FAIL));
        }
    }
}
