// Stands in for the infrastructure's logging, which is not here: the logger interface and one
// logger that writes to standard error, for callers to hand in.
using System;

namespace Landeno.Infrastructure.Logging
{
    public interface ILogger
    {
        void Error(string message);
        void Error(Exception exception, string message);
        void Error(Exception exception);
    }

    public class StandardErrorLogger : ILogger
    {
        public void Error(string message) => Console.Error.WriteLine("ERROR " + message);

        public void Error(Exception exception, string message) => Error(message + " " + exception);

        public void Error(Exception exception) => Error(exception.ToString());
    }
}
