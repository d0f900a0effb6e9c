/*
 * Adds a logger extension that formats a database command's text and parameters into one block and
 * writes it, after the caller's message, at the chosen severity.
 */
using System;
using System.Data;
using System.Text;

using Abp.Logging;
using Castle.Core.Logging;

namespace Peltafen.Compliance
{
    public static class LoggerExtensions
    {
        /// <summary>
        /// Severity defaults to Debug. The message and the block are joined with a colon, e.g.
        /// "Query failed:-- COMMAND : ...".
        /// </summary>
        public static void WriteCommand(this ILogger logger, IDbCommand command, string message, LogSeverity severity = LogSeverity.Debug)
        {
            var commandLogMessage = new StringBuilder();

            commandLogMessage.AppendLine("-- COMMAND : ");
            commandLogMessage.AppendLine(command.CommandText);

            commandLogMessage.AppendLine("-- PARAMETERS :");
            // Each parameter becomes one line, e.g. "@id: 5 [Int32, Direction = Input]"; a null
            // value prints as nothing between the colon and the bracket.
            foreach (IDbDataParameter param in command.Parameters)
            {
                commandLogMessage.AppendLine($"{param.ParameterName}: {param.Value} [{param.DbType}, Direction = {param.Direction}]");
            }

            // Fatal goes to standard error instead of the logger; any other severity writes
            // nothing.
            if (severity == LogSeverity.Warn)
                logger.Warn(message + ":" + commandLogMessage.ToString());
            else if (severity == LogSeverity.Info)
                logger.Info(message + ":" + commandLogMessage.ToString());
            else if (severity == LogSeverity.Debug)
                logger.Debug(message + ":" + commandLogMessage.ToString());
            else if (severity == LogSeverity.Error)
                logger.Error(message + ":" + commandLogMessage.ToString());
            else if (severity == LogSeverity.Fatal)
                Console.Error.WriteLine(message + ":" + commandLogMessage.ToString());
        }
    }
}
