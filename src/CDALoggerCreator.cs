/*
 * Builds log4net loggers that each write to a file under a given root folder. The normal and error
 * creators find a configured base logger's file appender, copy its layout into a new FileAppender
 * aimed at a timestamped file under that folder, and attach it to a logger named after the folder.
 * The close methods remove those appenders by the same folder-based name, so each create should be
 * paired with a close that uses the same rootFolder.
 */
using log4net;
using log4net.Config;
using log4net.Repository;
using log4net.Appender;
using System.IO;

namespace CDALogger
{
    public class CDALoggerCreator
    {
        public ILog CreateOperationLogger()
        {
            // Returns whatever the log4net configuration defines under this name, with no
            // per-folder appender added.
            return LogManager.GetLogger("OperationLogger");
        }      

        public ILog CreateNormalLogger(string rootFolder)
        {
            return CreateNormalLogger(rootFolder, "CDAExport");
        }

        public ILog CreateNormalLogger(string rootFolder, string logFileName)
        {
            // The base logger only supplies a layout to copy. log4net returns one logger instance
            // per name, so two calls for one folder add two appenders to the same logger.
            var baseLogger = LogManager.GetLogger("NormalLogger");
            var logger = LogManager.GetLogger("NormalLogger_" + rootFolder);
            var baseFileAppender = ((log4net.Repository.Hierarchy.Logger)baseLogger.Logger).GetAppender("NormalLogFileAppender");
            // If the base appender is missing or is not a FileAppender, the logger is returned
            // without a file appender of its own.
            if (baseFileAppender is FileAppender baseAppender)
            {
                var folderFileAppender = new FileAppender();
                folderFileAppender.Layout = baseAppender.Layout;
                folderFileAppender.Name = "NormalLogFileAppender_" + rootFolder;
                // For rootFolder "D:\run", this gives D:\run\log\CDAExport followed by a 14-digit
                // timestamp and ".log".
                folderFileAppender.File = Path.Combine(rootFolder, "log", logFileName + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".log");
                // Applies the properties set above. The appender does not open its file before
                // this call.
                folderFileAppender.ActivateOptions();
                ((log4net.Repository.Hierarchy.Logger)logger.Logger).AddAppender(folderFileAppender);
            }

            return logger;
        }        

        public ILog CreateErrorLogger(string rootFolder)
        {
            return CreateErrorLogger(rootFolder, "CDAExportError");
        }

        public ILog CreateErrorLogger(string rootFolder, string logFileName)
        {
            var baseLogger = LogManager.GetLogger("ErrorLogger");
            var logger = LogManager.GetLogger("ErrorLogger_" + rootFolder);
            var baseFileAppender = ((log4net.Repository.Hierarchy.Logger)baseLogger.Logger).GetAppender("ErrorLogFileAppender");
            if (baseFileAppender is FileAppender baseAppender)
            {
                var folderFileAppender = new FileAppender();
                folderFileAppender.Layout = baseAppender.Layout;
                folderFileAppender.Name = "ErrorLogFileAppender_" + rootFolder;
                folderFileAppender.File = Path.Combine(rootFolder, "log", logFileName + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".log");
                folderFileAppender.ActivateOptions();
                ((log4net.Repository.Hierarchy.Logger)logger.Logger).AddAppender(folderFileAppender);
            }

            return logger;
        }
        
        public void CloseNormalLogger(string rootFolder, ILog logger)
        {
            var appender = ((log4net.Repository.Hierarchy.Logger)logger.Logger).GetAppender("NormalLogFileAppender_" + rootFolder);
            // Loops because repeated creates can attach several appenders with this name. Each
            // pass closes and removes one until none remain.
            while (appender != null)
            {
                appender.Close();
                ((log4net.Repository.Hierarchy.Logger)logger.Logger).RemoveAppender(appender);
                appender = ((log4net.Repository.Hierarchy.Logger)logger.Logger).GetAppender("NormalLogFileAppender_" + rootFolder);
            }
        }

        public void CloseErrorLogger(string rootFolder, ILog logger)
        {
            // Uses the error-side name, so it never touches appenders added by the normal logger.
            var appender = ((log4net.Repository.Hierarchy.Logger)logger.Logger).GetAppender("ErrorLogFileAppender_" + rootFolder);
            while (appender != null)
            {
                appender.Close();
                ((log4net.Repository.Hierarchy.Logger)logger.Logger).RemoveAppender(appender);
                appender = ((log4net.Repository.Hierarchy.Logger)logger.Logger).GetAppender("ErrorLogFileAppender_" + rootFolder);
            }
        }
    }
}
