using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Text.Json;

namespace Server_Printer.Tests;

// Ejecuta los escenarios de interfaz en un solo hilo con contexto WinForms (el de Mono publica
// siempre en el hilo que lo creo primero) y bombea mensajes mientras espera.
internal static class Ui
{
    /// <summary>
    /// Consumed by a single thread, so every scenario runs on the same UI thread.
    /// </summary>
    private static readonly BlockingCollection<Action> Escenarios = new();
    private static readonly List<System.Windows.Forms.Timer> Temporizadores = new();

    static Ui()
    {
        var hilo = new Thread(() =>
        {
            // Set before the first scenario runs, so awaits inside scenarios resume on this
            // thread.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            foreach (var escenario in Escenarios.GetConsumingEnumerable())
            {
                escenario();
            }
        })
        { IsBackground = true };
        // WinForms needs STA, and it has to be set before Start.
        hilo.SetApartmentState(ApartmentState.STA);
        hilo.Start();
    }

    public static void Run(Action escenario)
    {
        Exception? error = null;
        using var terminado = new ManualResetEventSlim();
        Escenarios.Add(() =>
        {
            try
            {
                escenario();
            }
            catch (Exception ex)
            {
                error = ex;
            }
            finally
            {
                // Timers and open forms are cleared so the next scenario starts with no forms and
                // no OnForm handler still firing.
                Temporizadores.ForEach(timer => timer.Dispose());
                Temporizadores.Clear();
                foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                {
                    form.Dispose();
                }

                terminado.Set();
            }
        });
        // Blocks the test thread until the scenario and its cleanup are done.
        terminado.Wait();
        if (error is not null)
        {
            // Rethrows on the test thread while keeping the scenario's stack trace.
            ExceptionDispatchInfo.Capture(error).Throw();
        }
    }

    public static void Pump(Func<bool> listo)
    {
        var limit = DateTime.UtcNow.AddSeconds(30);
        while (!listo())
        {
            if (DateTime.UtcNow > limit)
            {
                throw new TimeoutException("No se llego al estado esperado.");
            }

            // DoEvents runs window messages and continuations posted to this thread while the
            // scenario waits. The sleep keeps the loop from spinning.
            Application.DoEvents();
            Thread.Sleep(20);
        }
    }

    /// <summary>
    /// Single throws unless exactly one control with that name exists in the tree.
    /// </summary>
    public static T Find<T>(Control root, string name) where T : Control => (T)root.Controls.Find(name, true).Single();

    // Llama a act con cada formulario visible de tipo T (tambien dentro de dialogos modales) hasta que devuelva true.
    public static void OnForm<T>(Func<T, bool> accion) where T : Form
    {
        // Tick runs on the UI thread, also inside a modal dialog loop, so it reaches forms shown
        // with ShowDialog.
        var timer = new System.Windows.Forms.Timer { Interval = 100 };
        Temporizadores.Add(timer);
        timer.Tick += (_, _) =>
        {
            // Copied with ToList because accion may close forms and change OpenForms.
            foreach (var form in Application.OpenForms.OfType<T>().Where(form => form.Visible).ToList())
            {
                if (accion(form))
                {
                    timer.Stop();
                    return;
                }
            }
        };
        timer.Start();
    }

    // Cierra cada MessageBox que se abre y guarda su texto (MessageBoxForm de Mono lo tiene en msgbox_text).
    public static List<string> CerrarMensajes()
    {
        var textos = new List<string>();
        var cerrados = new HashSet<Form>();
        // Always returns false, so the timer keeps closing boxes for the whole scenario. cerrados
        // keeps a box still closing from being recorded twice.
        OnForm<Form>(form =>
        {
            var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            if (text is not null && cerrados.Add(form))
            {
                textos.Add((string)text.GetValue(form));
                form.Close();
            }

            return false;
        });
        // Filled later from timer ticks, so callers pump until the expected count arrives.
        return textos;
    }
}

// El sustituto del ApiPOS, base DemoDB, en la URL de server-printer.settings.json junto a las pruebas.
internal static class ApiPos
{
    public const string Base = "DemoDB";
    private static readonly HttpClient Http = new();

    public static PrinterSettingsModel Settings()
    {
        var settings = SettingsLoader.Load();
        settings.DbBase = Base;
        return settings;
    }

    public static ApiPosClient Client() => new(Settings());

    // Agrega una fila como lo haria el POS.
    public static async Task PostAsync(string tabla, object row)
    {
        var json = JsonSerializer.SerializeToNode(row)!.AsObject();
        // Every row carries the base so the API stores it under DemoDB.
        json["db"] = Base;
        using var content = new StringContent(json.ToJsonString(), Encoding.UTF8, "application/json");
        using var response = await Http.PostAsync($"{Settings().UrlApi}/{tabla}", content);
        response.EnsureSuccessStatusCode();
    }
}

// Lo que los sustitutos escribieron en $SERVER_PRINTER_SPOOL: <impresora>.prn y <programa>.log.
internal static class Spool
{
    private static string Ruta(string archivo) => Path.Combine(Environment.GetEnvironmentVariable("SERVER_PRINTER_SPOOL") ?? ".", archivo);

    /// <summary>
    /// Returns 0 when the file does not exist yet, so Desde then reads the whole file.
    /// </summary>
    public static long Marca(string archivo) => File.Exists(Ruta(archivo)) ? new FileInfo(Ruta(archivo)).Length : 0;

    public static string Desde(string archivo, long marca)
    {
        var bytes = File.Exists(Ruta(archivo)) ? File.ReadAllBytes(Ruta(archivo)) : Array.Empty<byte>();
        // Code page 28591 maps each byte to one char. Printer control bytes survive, and the byte
        // offset from Marca equals the char offset.
        return Encoding.GetEncoding(28591).GetString(bytes, (int)marca, bytes.Length - (int)marca);
    }
}
