/*
 * xUnit tests check the loggers from CDALoggerCreator against the log4net.config in the test
 * output folder. Each test gets a new instance, so each makes its own random temp folder, reloads
 * the configuration and deletes the folder afterwards. The tests check file names, line format,
 * and that nothing written after a close reaches a file.
 */
using System;
using System.IO;
using log4net;
using log4net.Config;
using log4net.Repository;
using Xunit;

namespace CDALogger.Tests
{
    // One class, so that no test changes the log4net configuration under another.
    public class CDALoggerCreatorTests : IDisposable
    {
        private readonly ILoggerRepository repository = LogManager.GetRepository(typeof(CDALoggerCreator).Assembly);
        private readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly CDALoggerCreator creator = new CDALoggerCreator();

        public CDALoggerCreatorTests()
        {
            Directory.CreateDirectory(root);
            // Resetting before configuring keeps appenders from an earlier test from carrying
            // over.
            repository.ResetConfiguration();
            XmlConfigurator.Configure(repository, new FileInfo(Path.Combine(AppContext.BaseDirectory, "log4net.config")));
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        [Fact]
        public void OperationLoggerWritesToConfiguredAppender()
        {
            var line = "operation " + Guid.NewGuid();
            creator.CreateOperationLogger().Info(line);
            // Resetting closes the appenders, which flushes the operation file before it is read.
            repository.ResetConfiguration();
            Assert.Contains(line, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "log", "Operation.log")));
        }

        [Fact]
        public void NormalLoggerWritesFolderFileUntilClosed()
        {
            var logger = creator.CreateNormalLogger(root);
            logger.Info("first");
            creator.CloseNormalLogger(root, logger);
            // Written after the close, so AssertSingleFile shows that only "first" reached the
            // file.
            logger.Info("second");
            // With no name given, the normal log file starts with CDAExport.
            AssertSingleFile("CDAExport", "INFO  first");
        }

        [Fact]
        public void ErrorLoggerWritesNamedFolderFileUntilClosed()
        {
            var logger = creator.CreateErrorLogger(root, "Failures");
            logger.Error("first");
            creator.CloseErrorLogger(root, logger);
            logger.Error("second");
            AssertSingleFile("Failures", "ERROR first");
        }

        [Fact]
        public void CloseNormalLoggerClosesEveryAppenderOfTheFolder()
        {
            var logger = creator.CreateNormalLogger(root, "First");
            creator.CreateNormalLogger(root, "Second");
            creator.CloseNormalLogger(root, logger);
            // Nothing was written before the close, so two empty files show that closing one
            // logger stopped both of the folder's appenders.
            logger.Info("second");
            var files = Directory.GetFiles(Path.Combine(root, "log"));
            Assert.Equal(2, files.Length);
            Assert.All(files, file => Assert.Empty(File.ReadAllText(file)));
        }

        [Fact]
        public void LoggersWithoutConfiguredAppenderWriteNoFileAndClose()
        {
            // With no configuration, no appender exists, so no log folder may appear and the
            // closes must still succeed.
            repository.ResetConfiguration();
            var logger = creator.CreateNormalLogger(root);
            logger.Info("first");
            creator.CloseNormalLogger(root, logger);
            creator.CloseErrorLogger(root, creator.CreateErrorLogger(root));
            Assert.False(Directory.Exists(Path.Combine(root, "log")));
        }

        private void AssertSingleFile(string logFileName, string line)
        {
            var file = Assert.Single(Directory.GetFiles(Path.Combine(root, "log")));
            // The name must be followed by exactly 14 digits.
            Assert.Matches("^" + logFileName + @"\d{14}\.log$", Path.GetFileName(file));
            // The file must hold exactly one line: a timestamp with milliseconds after a comma, a
            // level padded to five characters, and the message.
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d,\d{3} " + line + @"\r?\n$", File.ReadAllText(file));
        }
    }
}
