/*
 * Tests the update check against a local HTTP listener that answers one request with a given
 * manifest. A newer version yields an update carrying the manifest's fields, and launching the
 * updater writes a PowerShell script whose path shows up in the spool log. The same version yields
 * null, and a manifest without installerUrl throws.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Server_Printer.Tests;

public class ActualizacionTests
{
    // Sirve el manifiesto una vez en un puerto libre de esta maquina y consulta con ServerPrinterAutoUpdate.
    private static async Task<ServerPrinterAvailableUpdate?> ConsultarAsync(string manifiesto, PrinterSettingsModel settings)
    {
        // Binding to port 0 lets the OS pick a free port. The listener is then stopped so
        // HttpListener can take the port.
        var libre = new TcpListener(IPAddress.Loopback, 0);
        libre.Start();
        var puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
        libre.Stop();
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{puerto}/");
        listener.Start();
        // Serves exactly one request and then completes.
        var servir = Task.Run(async () =>
        {
            var contexto = await listener.GetContextAsync();
            var bytes = Encoding.UTF8.GetBytes(manifiesto);
            await contexto.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
            contexto.Response.Close();
        });
        // Turns updates on and points the manifest URL at the local listener.
        settings.AutoUpdateEnabled = true;
        settings.UpdateManifestUrl = $"http://127.0.0.1:{puerto}/manifest.json";
        try
        {
            return await new ServerPrinterAutoUpdate(settings).CheckForAvailableUpdateAsync();
        }
        finally
        {
            // Awaited in finally so a failure while serving surfaces and the listener is not
            // disposed mid-response.
            await servir;
        }
    }

    [Fact]
    public async Task VersionNueva_SeDetecta_YElActualizadorArrancaPowershell()
    {
        var settings = new PrinterSettingsModel();
        var actualizacion = await ConsultarAsync("{\"version\":\"1.2.0\",\"installerUrl\":\"http://127.0.0.1:5080/Setup.exe\",\"notes\":\"Mejoras\"}", settings);
        Assert.Equal("1.2.0", actualizacion!.VersionText);
        Assert.Equal("http://127.0.0.1:5080/Setup.exe", actualizacion.InstallerUrl);
        Assert.Equal("Mejoras", actualizacion.Notes);

        // The log's current length is recorded so that only output written by this launch is read.
        var marca = Spool.Marca("powershell.log");
        Assert.True(new ServerPrinterAutoUpdate(settings).LaunchUpdater(actualizacion));
        // The updater starts asynchronously, so the test waits up to 10 seconds for the log to
        // name a .ps1 file.
        Assert.True(SpinWait.SpinUntil(() => Spool.Desde("powershell.log", marca).Contains(".ps1"), TimeSpan.FromSeconds(10)));
        // The script path is the text after "-File " in the logged command line.
        var script = Spool.Desde("powershell.log", marca).Split(new[] { "-File " }, StringSplitOptions.None)[1].Trim();
        Assert.Contains("$installerUrl = 'http://127.0.0.1:5080/Setup.exe'", File.ReadAllText(script));
        Assert.Contains($"$targetExe = '{Application.ExecutablePath}'", File.ReadAllText(script));
    }

    [Fact]
    public async Task MismaVersion_NoHayActualizacion()
    {
        // The test expects 1.0.0 not to count as newer than the running build.
        Assert.Null(await ConsultarAsync("{\"version\":\"1.0.0\",\"installerUrl\":\"http://127.0.0.1:5080/Setup.exe\"}", new PrinterSettingsModel()));
    }

    [Fact]
    public async Task ManifiestoSinInstallerUrl_EsInvalido()
    {
        // The message must name the missing field.
        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => ConsultarAsync("{\"version\":\"1.2.0\"}", new PrinterSettingsModel()));
        Assert.Contains("installerUrl", error.Message);
    }
}
