/*
 * Exposes a command string and its argument array.
 */
namespace Lleap.Common.Logger.Utils
{
    public interface ICommandLine
    {
        string Cmd { get; }
        string[] GetCommandLineArgs();
    }
}
