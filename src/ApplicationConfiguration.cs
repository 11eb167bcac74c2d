namespace Server_Printer;

// .NET 6 y posteriores generan esta clase; en net48 se escribe aqui.
internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
    }
}
