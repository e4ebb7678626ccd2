/*
 * Loads log4net settings from log4net.config beside the program, logs a start line, then for each
 * command-line folder writes one line to that folder's normal logger and one to its error logger
 * before closing both.
 */
using System;
using System.IO;
using System.Reflection;
using CDALogger;
using log4net;
using log4net.Config;

// Configuration comes before any logger is created.
XmlConfigurator.Configure(LogManager.GetRepository(Assembly.GetEntryAssembly()), new FileInfo(Path.Combine(AppContext.BaseDirectory, "log4net.config")));
var creator = new CDALoggerCreator();
creator.CreateOperationLogger().Info("Example started");
foreach (var arg in args)
{
    // log4net resolves relative file paths against the program's folder, so pass a full one.
    var folder = Path.GetFullPath(arg);
    var normal = creator.CreateNormalLogger(folder);
    var error = creator.CreateErrorLogger(folder);
    normal.Info("Normal line for " + folder);
    error.Error("Error line for " + folder);
    creator.CloseNormalLogger(folder, normal);
    creator.CloseErrorLogger(folder, error);
}
