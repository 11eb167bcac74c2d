/*
 * Runs LegacyPrinterProcessor end to end against the test API on database DemoDB. Each test posts
 * rows the way the POS would and runs one or two processing passes. It then reads what reached
 * each printer's spool file after a length mark taken beforehand, and checks that the queue rows
 * are gone and the lines are marked printed.
 */
namespace Server_Printer.Tests;

public class ServicioImpresionTests
{
    /// <summary>
    /// The processor keeps this same settings object, so tests that change CuentaSinImpuesto or
    /// CodigoCajonMonedero affect the next pass without rebuilding it.
    /// </summary>
    private readonly PrinterSettingsModel _settings = ApiPos.Settings();
    private readonly ApiPosClient _api = ApiPos.Client();

    /// <summary>
    /// Initialization loads the company record, which is where the "RESTAURANTE DEMO" header in the
    /// bill test comes from.
    /// </summary>
    private async Task<LegacyPrinterProcessor> ProcesadorAsync()
    {
        var procesador = new LegacyPrinterProcessor(_settings);
        await procesador.InitializeAsync();
        return procesador;
    }

    /// <summary>
    /// Creates a sale with its account row, which carries the table name, and one detail line, all
    /// keyed by the same idVenta.
    /// </summary>
    private static async Task VentaAsync(int idVenta)
    {
        await ApiPos.PostAsync("VTablaVentas", new
        {
            id = idVenta, prefijo = "POS", numeroVenta = idVenta, fechaVenta = "2026-12-11T12:30:00", nombreVendedor = "Luis",
            subtotalVenta = 50000, ivaVenta = 4000, propina = 5000, por_propina = 10, total_A_Pagar = 59000, formaDePago = "EFECTIVO"
        });
        await ApiPos.PostAsync("CuentasVendedor", new { idVenta, nombreMesa = "Mesa 7" });
        await ApiPos.PostAsync("VDetalleCaja", new { idVenta, nombreProducto = "Churrasco", unidad = 2, totalDetalle = 50000 });
    }

    [Fact]
    public async Task Comanda_SeRepartePorPunto_YLaSiguienteSoloImprimeLoNuevo()
    {
        var procesador = await ProcesadorAsync();
        // Marks are taken before posting so that only this test's output is read from the shared
        // spool files.
        var cocina = Spool.Marca("COCINA.prn");
        var barra = Spool.Marca("BARRA.prn");
        await ApiPos.PostAsync("VDetalleComandas", new { idVenta = 15, nombreProducto = "Bandeja paisa", unidad = 2, nombrePunto = "COCINA", nota = "Sin cebolla" });
        await ApiPos.PostAsync("VDetalleComandas", new { idVenta = 15, nombreProducto = "Sancocho", unidad = 1, nombrePunto = "COCINA" });
        await ApiPos.PostAsync("VDetalleComandas", new { idVenta = 15, nombreProducto = "Limonada", unidad = 3, nombrePunto = "BARRA" });
        // The queue row's id is the sale id that the detail lines point to.
        await ApiPos.PostAsync("VImprecionComandaAdd", new { id = 15, nombreMesa = "Mesa 4", nombreMesero = "Ana" });

        await procesador.ProcessPendingAsync();

        var enCocina = Spool.Desde("COCINA.prn", cocina);
        Assert.Contains("COMANDA - COCINA", enCocina);
        Assert.Contains("Cuenta: 15", enCocina);
        Assert.Contains("Mesero: Ana", enCocina);
        Assert.Contains("2  Bandeja paisa", enCocina);
        Assert.Contains("Nota: Sin cebolla", enCocina);
        Assert.Contains("1  Sancocho", enCocina);
        Assert.DoesNotContain("Limonada", enCocina);
        var enBarra = Spool.Desde("BARRA.prn", barra);
        Assert.Contains("3  Limonada", enBarra);
        Assert.DoesNotContain("Sancocho", enBarra);
        // The queue row is expected to be deleted because both points printed.
        Assert.Empty(await _api.GetAsync<VImprecionComandaAdd>("VImprecionComandaAdd", ("id", 15)));
        Assert.All(await _api.GetAsync<VDetalleComandas>("VDetalleComandas", ("idVenta", 15)), item => Assert.True(item.impreso));

        // For the second round a new mark is taken and one new COCINA line is added, then the
        // order is queued again.
        cocina = Spool.Marca("COCINA.prn");
        await ApiPos.PostAsync("VDetalleComandas", new { idVenta = 15, nombreProducto = "Arepa", unidad = 1, nombrePunto = "COCINA" });
        await ApiPos.PostAsync("VImprecionComandaAdd", new { id = 15, nombreMesa = "Mesa 4", nombreMesero = "Ana" });
        await procesador.ProcessPendingAsync();
        var segunda = Spool.Desde("COCINA.prn", cocina);
        Assert.Contains("1  Arepa", segunda);
        // Sancocho was already marked printed in the first pass, so it must not print again.
        Assert.DoesNotContain("Sancocho", segunda);
    }

    [Fact]
    public async Task Cuenta_ImprimeLaPrecuentaEnSuImpresora_ConImpuestoSalvoCuentaSinImpuesto()
    {
        var procesador = await ProcesadorAsync();
        await VentaAsync(101);
        var marca = Spool.Marca("BARRA.prn");
        await ApiPos.PostAsync("VImprecionCuentaAdd", new { idVenta = 101, impresora = "BARRA" });
        await procesador.ProcessPendingAsync();

        var cuenta = Spool.Desde("BARRA.prn", marca);
        Assert.Contains("CUENTA", cuenta);
        Assert.Contains("RESTAURANTE DEMO", cuenta);
        Assert.Contains("Venta: POS101", cuenta);
        Assert.Contains("Mesa: Mesa 7", cuenta);
        Assert.Contains("Vendedor: Luis", cuenta);
        Assert.Contains("Churrasco", cuenta);
        Assert.Contains("SUBTOTAL", cuenta);
        Assert.Contains("IMPUESTO", cuenta);
        Assert.Contains("PROPINA 10%", cuenta);
        Assert.Contains("TOTAL", cuenta);
        Assert.Empty(await _api.GetAsync<SolicitudImpresionRecord>("VImprecionCuentaAdd"));

        // Changing the shared settings object drops the tax line from the next bill.
        _settings.CuentaSinImpuesto = true;
        marca = Spool.Marca("BARRA.prn");
        await ApiPos.PostAsync("VImprecionCuentaAdd", new { idVenta = 101, impresora = "BARRA" });
        await procesador.ProcessPendingAsync();
        Assert.DoesNotContain("IMPUESTO", Spool.Desde("BARRA.prn", marca));
    }

    [Fact]
    public async Task Factura_SinImpresoraVaALaPredeterminada_YAbreElCajon()
    {
        var procesador = await ProcesadorAsync();
        // Any code above zero makes the invoice path open the drawer.
        _settings.CodigoCajonMonedero = 1;
        await VentaAsync(102);
        var marca = Spool.Marca("CAJA.prn");
        // An empty printer sends the invoice to the default printer, which is CAJA in this test
        // environment.
        await ApiPos.PostAsync("VImprecionFacturaAdd", new { idVenta = 102, impresora = "" });
        await procesador.ProcessPendingAsync();

        var factura = Spool.Desde("CAJA.prn", marca);
        Assert.Contains("FACTURA POS", factura);
        Assert.Contains("Venta: POS102", factura);
        // The drawer command written by OpenCashDrawer lands in the same spool file.
        Assert.Contains("\x1Bp\0\x0F", factura);
        Assert.Empty(await _api.GetAsync<SolicitudImpresionRecord>("VImprecionFacturaAdd"));
    }

    [Fact]
    public async Task PuntoConImpresoraNoInstalada_LaComandaQuedaPendiente_YLasSiguientesSeImprimen()
    {
        var procesador = await ProcesadorAsync();
        var registro = new List<string>();
        procesador.LogGenerated += registro.Add;
        // Adds a point whose printer is not installed, so its group must stay pending.
        await ApiPos.PostAsync("PuntosImpresion", new { id = 30, nombre = "HORNO", impresora = "HORNO" });
        await ApiPos.PostAsync("VDetalleComandas", new { idVenta = 30, nombreProducto = "Pizza", unidad = 1, nombrePunto = "HORNO" });
        await ApiPos.PostAsync("VImprecionComandaAdd", new { id = 30, nombreMesa = "Mesa 1", nombreMesero = "Ana" });
        await ApiPos.PostAsync("VDetalleComandas", new { idVenta = 31, nombreProducto = "Sopa", unidad = 1, nombrePunto = "COCINA" });
        await ApiPos.PostAsync("VImprecionComandaAdd", new { id = 31, nombreMesa = "Mesa 2", nombreMesero = "Ana" });
        var cocina = Spool.Marca("COCINA.prn");
        try
        {
            await procesador.ProcessPendingAsync();
            // The skipped printer and the pending state are reported through LogGenerated.
            Assert.Contains(registro, linea => linea.Contains("'HORNO'") && linea.Contains("queda pendiente"));
            Assert.Single(await _api.GetAsync<VImprecionComandaAdd>("VImprecionComandaAdd", ("id", 30)));
            // Order 31 prints even though order 30 stays pending.
            Assert.Contains("1  Sopa", Spool.Desde("COCINA.prn", cocina));
        }
        finally
        {
            // Cleanup ensures that later passes in other tests do not keep meeting the pending
            // order 30 or the HORNO point.
            await _api.DeleteAsync("VImprecionComandaAdd", 30);
            await _api.DeleteAsync("PuntosImpresion", 30);
        }
    }

    [Fact]
    public async Task Api_CaidaYTablaInexistente_LanzanHttpRequestException()
    {
        var caida = ApiPos.Settings();
        // Nothing listens on this port, and processing runs without InitializeAsync, so the first
        // API call fails.
        caida.UrlApi = "http://127.0.0.1:5099/ApiPOS";
        var sinConexion = await Assert.ThrowsAnyAsync<Exception>(new LegacyPrinterProcessor(caida).ProcessPendingAsync);
        Assert.Equal("api-network", UserFacingErrorFormatter.Build(sinConexion, caida, true).NotificationKey);

        // An unknown table comes back as a 404 whose code appears in the message.
        var noExiste = await Assert.ThrowsAsync<HttpRequestException>(() => _api.GetAsync<EmpresaRecord>("NoExiste"));
        Assert.Contains("(404)", noExiste.Message);
    }
}
