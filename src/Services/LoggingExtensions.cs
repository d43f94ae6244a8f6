/*
 * Short aliases over ILogger that hand the message unchanged to LogInformation, or to LogError
 * together with the exception.
 */
using System;
using Microsoft.Extensions.Logging;

namespace PelvaZo.Services
{
    public static class LoggingExtensions
    {
        public static void Info(this ILogger logger, string message) => logger.LogInformation(message);

        public static void Error(this ILogger logger, Exception exception, string message) => logger.LogError(exception, message);
    }
}
