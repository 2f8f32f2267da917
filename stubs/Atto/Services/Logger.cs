// Stand-in for the Atto library (Atto.Services.Logger): the logger service's base.
namespace Atto.Services
{
    /// <summary>Logger service, provided through Core.</summary>
    public abstract class Logger
    {
        /// <summary>Logs a warning; the text is formatted with string.Format when arguments are given.</summary>
        public abstract void Warning(string format, params object[] args);

        /// <summary>Logs an error; the text is formatted with string.Format when arguments are given.</summary>
        public abstract void Error(string format, params object[] args);

        /// <summary>Formats the message, leaving it as it is when no arguments are given.</summary>
        protected static string Format(string format, object[] args)
        {
            if (format == null)
            {
                return string.Empty;
            }
            if (args == null || args.Length == 0)
            {
                return format;
            }
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, format, args);
        }
    }
}
