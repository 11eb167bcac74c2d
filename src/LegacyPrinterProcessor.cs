/*
 * Polls the API for pending print requests and sends each ticket as a raw string to a printer.
 * InitializeAsync must run first. It applies the connection settings and caches the company record
 * used in ticket headers. ProcessPendingAsync then handles kitchen orders, bills and invoices in
 * that order. A request row is deleted only after its ticket is sent, so an exception leaves it
 * queued for the next pass. Progress goes out through LogGenerated.
 */
namespace Server_Printer;

// Lee del ApiPOS las solicitudes pendientes (comandas, cuentas y facturas),
// las imprime en crudo en la impresora que corresponde y las marca como atendidas.
internal sealed class LegacyPrinterProcessor
{
    private readonly PrinterSettingsModel _settings;
    private readonly ApiPosClient _api;
    /// <summary>
    /// Starts as an empty record so the formatters get blank names if no company row exists.
    /// </summary>
    private EmpresaRecord _empresa = new();

    public event Action<string>? LogGenerated;

    public LegacyPrinterProcessor(PrinterSettingsModel settings)
    {
        _settings = settings;
        _api = new ApiPosClient(settings);
    }

    public async Task InitializeAsync()
    {
        // Applied before logging so the message shows the values now in effect.
        _settings.ApplyDbConexion(await _api.GetDbConexionAsync());
        Log($"DBConexion aplicada: ServidorImpresora={_settings.ServidorImpresora}, NombreMenuVendedor={_settings.NombreMenuVendedor}, CuentaSinImpuesto={_settings.CuentaSinImpuesto}, MeserosCompartidos={_settings.MeserosCompartidos}.");

        // Uses the first company row. An empty list yields a blank record.
        _empresa = (await _api.GetAsync<EmpresaRecord>("Empresa")).FirstOrDefault() ?? new EmpresaRecord();
        Log($"Empresa: {_empresa.nombre}");
    }

    public async Task ProcessPendingAsync()
    {
        await ProcessComandasAsync();
        await ProcessVentasAsync("VImprecionCuentaAdd", factura: false);
        await ProcessVentasAsync("VImprecionFacturaAdd", factura: true);
    }

    private async Task ProcessComandasAsync()
    {
        // Returns early so that no print points are fetched when nothing is queued.
        var comandas = await _api.GetAsync<VImprecionComandaAdd>("VImprecionComandaAdd");
        if (comandas.Count == 0)
        {
            return;
        }

        var puntos = await _api.GetAsync<PuntoImpresionRecord>("PuntosImpresion");
        foreach (var comanda in comandas)
        {
            var pendiente = false;
            // Only unprinted lines are taken. A re-queued order therefore prints only the lines
            // added since the last pass.
            var items = (await _api.GetAsync<VDetalleComandas>("VDetalleComandas", ("idVenta", comanda.id)))
                .Where(item => !item.impreso);
            // Lines with no point name fall into a group keyed "".
            foreach (var grupo in items.GroupBy(item => item.nombrePunto ?? string.Empty))
            {
                // Point names match case-insensitively. An unmatched point gets an empty printer
                // name, which then goes through the same installed check.
                var impresora = puntos.FirstOrDefault(punto => string.Equals(punto.nombre, grupo.Key, StringComparison.OrdinalIgnoreCase))?.impresora ?? string.Empty;
                if (!PrinterUtilities.PrinterExists(impresora))
                {
                    Log($"La impresora '{impresora}' del punto {grupo.Key} no esta instalada. La comanda de la cuenta {comanda.id} queda pendiente.");
                    // Other groups of the same order still print. Their lines are marked printed,
                    // so a later pass prints only the skipped group.
                    pendiente = true;
                    continue;
                }

                var ticket = TicketFormatter.BuildComanda(_empresa.nombre ?? string.Empty, grupo.Key, comanda, grupo, _settings.NombreMenuVendedor);
                RawPrinterHelper.SendStringToPrinter(impresora, $"Comanda {comanda.id}", ticket);
                foreach (var item in grupo)
                {
                    // Each line is patched only after its ticket was sent.
                    await _api.PatchAsync("VDetalleComandas", item.id, new { impreso = true });
                }

                Log($"Comanda de la cuenta {comanda.id} impresa en {impresora} ({grupo.Key}): {grupo.Count()} producto(s).");
            }

            if (!pendiente)
            {
                // The queue row is removed only when every group printed. Otherwise it is retried
                // on each pass.
                await _api.DeleteAsync("VImprecionComandaAdd", comanda.id);
            }
        }
    }

    private async Task ProcessVentasAsync(string tabla, bool factura)
    {
        foreach (var solicitud in await _api.GetAsync<SolicitudImpresionRecord>(tabla))
        {
            // A missing sale throws, which ends this pass and leaves the request and the later
            // requests queued.
            var venta = (await _api.GetAsync<VTablaVentas>("VTablaVentas", ("id", solicitud.idVenta))).FirstOrDefault()
                ?? throw new InvalidOperationException($"La respuesta del API no trae la venta {solicitud.idVenta}.");
            var items = await _api.GetAsync<VDetalleCaja>("VDetalleCaja", ("idVenta", solicitud.idVenta));
            var empresa = _empresa.nombre ?? string.Empty;
            var encabezado = _empresa.encabezado ?? string.Empty;
            var vendedor = venta.nombreVendedor ?? string.Empty;
            // A blank printer falls back to the default printer, and to an empty name if there is
            // none.
            var impresora = string.IsNullOrWhiteSpace(solicitud.impresora)
                ? PrinterUtilities.GetDefaultPrinter() ?? string.Empty
                : solicitud.impresora!;

            string ticket;
            if (factura)
            {
                ticket = TicketFormatter.BuildFactura(empresa, encabezado, venta, vendedor, items);
            }
            else
            {
                // A sale may have no account row, and then the formatter receives null.
                var cuenta = (await _api.GetAsync<CuentasVendedor>("CuentasVendedor", ("idVenta", solicitud.idVenta))).FirstOrDefault();
                ticket = TicketFormatter.BuildCuenta(empresa, encabezado, venta, cuenta, vendedor, items, incluirImpuesto: !_settings.CuentaSinImpuesto);
            }

            var documento = factura ? "Factura" : "Cuenta";
            // The job name is the document type plus prefix and number, such as "Factura POS102"
            // for prefix POS and number 102.
            RawPrinterHelper.SendStringToPrinter(impresora, $"{documento} {venta.prefijo}{venta.numeroVenta}", ticket);
            // The drawer opens only for invoices and only when the configured code is positive.
            if (factura && _settings.CodigoCajonMonedero > 0)
            {
                PrinterUtilities.OpenCashDrawer(impresora, _settings.CodigoCajonMonedero);
                Log($"Cajon monedero abierto en {impresora}.");
            }

            await _api.DeleteAsync(tabla, solicitud.id);
            Log($"{documento} de la venta {venta.prefijo}{venta.numeroVenta} impresa en {impresora}.");
        }
    }

    private void Log(string message)
    {
        // Does nothing when no handler is attached.
        LogGenerated?.Invoke(message);
    }
}
