// Stand-in for the Atto library (Atto.Services.ConsoleLogger): a logger writing to the engine's log.
namespace Atto.Services
{
    /// <summary>Writes through UnityEngine.Debug.</summary>
    public class ConsoleLogger : Logger
    {
        public ConsoleLogger()
        {
        }

        public override void Warning(string format, params object[] args)
        {
            UnityEngine.Debug.LogWarning(Format(format, args));
        }

        public override void Error(string format, params object[] args)
        {
            UnityEngine.Debug.LogError(Format(format, args));
        }
    }
}
