/*
 * Starts the tray application at most once per machine by holding a named global mutex for the
 * whole run, and shows any unexpected exception in a message box before exiting.
 */
namespace Server_Printer;

static class Program
{
    private static Mutex? _singleInstanceMutex;

    [STAThread]
    static void Main()
    {
        ApplicationConfiguration.Initialize();
        var ownsMutex = false;
        try
        {
            // Requests initial ownership. createdNew is false when another process already holds
            // the name, and then this instance only informs the user and returns.
            _singleInstanceMutex = new Mutex(true, @"Global\VALMERIX_Server_Printer", out var createdNew);
            ownsMutex = createdNew;
            if (!createdNew)
            {
                MessageBox.Show(
                    "Server Printer ya se encuentra en ejecucion. Espere a que termine de iniciar o busquelo en la bandeja del sistema.",
                    "Server Printer",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            Application.Run(new StartupApplicationContext());
        }
        catch (InvalidOperationException)
        {
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.Message, "Server Printer", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            // ReleaseMutex throws unless the calling thread owns the mutex, so it runs only when
            // this instance created it; Dispose runs in every case.
            if (ownsMutex)
            {
                _singleInstanceMutex?.ReleaseMutex();
            }

            _singleInstanceMutex?.Dispose();
        }
    }
}
