/*
 * Appends timestamped lines to a fixed log file. The lock serializes writers, and every error is
 * swallowed so logging never throws to the caller.
 */
namespace Server_Printer;

// Registro de la aplicacion junto a DBJson; nunca detiene el programa.
internal static class AppLog
{
    private const string LogFolderPath = @"C:\SolleLin_JSON";
    private const string LogPath = @"C:\SolleLin_JSON\ServerPrinter.log";
    private static readonly object Sync = new();

    public static void Write(string message)
    {
        try
        {
            lock (Sync)
            {
                // The folder is recreated on each write in case it was removed.
                Directory.CreateDirectory(LogFolderPath);
                File.AppendAllText(LogPath, $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {message}{Environment.NewLine}");
            }
        }
        catch
        {
        }
    }
}
