/*
 * Tests that drive Form1 through its buttons, tray menu and dialogs, then check the printer list,
 * spool files, status label, notepad log and the POS API. Every test runs through
 * ConVentanaPrincipal, which completes InitializeAsync and shows the form before handing it to the
 * test body. Tests that change API records restore them in a finally block, so later runs start
 * from the same data.
 */
using System.Reflection;

namespace Server_Printer.Tests;

public class VentanaPrincipalTests
{
    // Inicia Form1 como el arranque (InitializeAsync) y lo abre como lo hace "Abrir" en la bandeja.
    private static void ConVentanaPrincipal(Action<Form1> trabajo)
    {
        Ui.Run(() =>
        {
            using var form = new Form1(ApiPos.Settings());
            var inicio = form.InitializeAsync();
            Ui.Pump(() => inicio.IsCompleted);
            // GetResult rethrows any exception from InitializeAsync, so a failed start fails the
            // test instead of letting the body run against a half-initialized form.
            inicio.GetAwaiter().GetResult();
            form.Show();
            trabajo(form);
        });
    }

    [Fact]
    public void Actualizar_ListaLasImpresorasInstaladas()
    {
        ConVentanaPrincipal(form =>
        {
            var lista = Ui.Find<ListBox>(form, "listPrinters");
            // The list is cleared first, so the subset check can only pass if Actualizar refilled
            // it.
            lista.Items.Clear();
            Ui.Find<Button>(form, "btnActualizar").PerformClick();
            // All three names must appear among the listed items, but other installed printers may
            // also be present.
            Assert.Subset(new HashSet<string>(lista.Items.Cast<string>()), new HashSet<string> { "COCINA", "BARRA", "CAJA" });
        });
    }

    [Fact]
    public void Probar_SinSeleccionAdvierte_YConCajaImprimeLaPrueba()
    {
        ConVentanaPrincipal(form =>
        {
            var mensajes = Ui.CerrarMensajes();
            var lista = Ui.Find<ListBox>(form, "listPrinters");
            var probar = Ui.Find<Button>(form, "btnProbar");
            // With nothing selected, Probar must show exactly one warning message and print
            // nothing.
            lista.ClearSelected();
            probar.PerformClick();
            Ui.Pump(() => mensajes.Count == 1);
            Assert.Equal("Seleccione una impresora.", mensajes[0]);

            // A mark is taken before the print so the text read afterwards comes from this test
            // print and not from earlier CAJA output.
            var marca = Spool.Marca("CAJA.prn");
            lista.SelectedItem = "CAJA";
            probar.PerformClick();
            Ui.Pump(() => mensajes.Count == 2);
            var ticket = Spool.Desde("CAJA.prn", marca);
            Assert.Contains("PRUEBA DE IMPRESION", ticket);
            Assert.Contains("Impresora: CAJA", ticket);
            // StartsWith lets the confirmation message carry extra text after the printer name.
            Assert.StartsWith("Se envio una impresion de prueba a la impresora 'CAJA'.", mensajes[1]);
        });
    }

    [Fact]
    public void DetenerEIniciar_CambianElEstado()
    {
        ConVentanaPrincipal(form =>
        {
            var estado = Ui.Find<Label>(form, "lblStatusValue");
            // Stop runs before Start, so both transitions are checked and the server is left
            // active.
            Ui.Find<Button>(form, "btnDetener").PerformClick();
            Assert.Equal("Detenido", estado.Text);
            Ui.Find<Button>(form, "btnIniciar").PerformClick();
            Assert.Equal("Activo", estado.Text);
        });
    }

    [Fact]
    public void AbrirConfiguracion_AbreDbJsonEnNotepad()
    {
        ConVentanaPrincipal(form =>
        {
            var marca = Spool.Marca("notepad.log");
            Ui.Find<Button>(form, "btnAbrirConfig").PerformClick();
            // There is no separate assertion; the test succeeds once the notepad log written after
            // the mark contains the settings path.
            Ui.Pump(() => Spool.Desde("notepad.log", marca).Contains(SettingsLoader.GetSettingsPath()));
        });
    }

    [Fact]
    public void Bandeja_CerrarOcultaLaVentana_AbrirLaMuestra_YSalirLaCierra()
    {
        ConVentanaPrincipal(form =>
        {
            // The tray icon is the private field _trayIcon, read by reflection. If that field is
            // renamed, GetField returns null and this line throws.
            var bandeja = (NotifyIcon)typeof(Form1).GetField("_trayIcon", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(form)!;
            // Single fails if the menu has no item with that text or has more than one.
            void Elegir(string opcion) => bandeja.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(item => item.Text == opcion).PerformClick();

            // Closing the window must only hide it, so the form stays undisposed and leaves the
            // taskbar.
            form.Close();
            Assert.False(form.IsDisposed);
            Assert.False(form.Visible);
            Assert.False(form.ShowInTaskbar);

            Elegir("Abrir");
            Assert.True(form.Visible);
            Assert.True(form.ShowInTaskbar);

            // Salir is the menu path that actually disposes the form.
            Elegir("Salir");
            Ui.Pump(() => form.IsDisposed);
        });
    }

    [Fact]
    public async Task EditarDbConexion_GuardaEnElApi_YRecargaLaConfiguracion()
    {
        // The client is created outside the UI block so the finally can reset record 1 to "Mesero"
        // even if the UI part throws.
        var api = ApiPos.Client();
        try
        {
            ConVentanaPrincipal(form =>
            {
                // The handler is set up before btnEditarDbConexion is clicked, since that click
                // opens the editor. It returns false while the grid holds no DbConexionRecord.
                Ui.OnForm<FormDbConexionEditor>(editor =>
                {
                    if (Ui.Find<PropertyGrid>(editor, "propertyGrid").SelectedObject is not DbConexionRecord registro)
                    {
                        return false;
                    }

                    registro.NombreMenuVendedor = "Vendedor";
                    Ui.Find<Button>(editor, "btnGuardar").PerformClick();
                    return true;
                });
                Ui.Find<Button>(form, "btnEditarDbConexion").PerformClick();
                var log = Ui.Find<TextBox>(form, "txtLog");
                Ui.Pump(() => log.Text.Contains("DBConexion actualizada y configuracion recargada"));
                // The log must show the new value, which proves the reload read the saved record.
                Assert.Contains("NombreMenuVendedor=Vendedor", log.Text);
            });
            Assert.Equal("Vendedor", (await api.GetAsync<DbConexionRecord>("DBConexion")).Single().NombreMenuVendedor);
        }
        finally
        {
            await api.PatchAsync("DBConexion", 1, new { NombreMenuVendedor = "Mesero" });
        }
    }

    [Fact]
    public async Task PuntosImpresion_GuardaLaImpresoraCambiada_YLaComandaSaleAhi()
    {
        var api = ApiPos.Client();
        try
        {
            ConVentanaPrincipal(form =>
            {
                Ui.OnForm<FormPuntosImpresoras>(dialogo =>
                {
                    var puntos = Ui.Find<DataGridView>(dialogo, "dgvPuntos");
                    // BARRA is found by the text in its first cell. The same row object is still
                    // valid after the sort below, so CurrentCell lands on BARRA.
                    var barra = puntos.Rows.Cast<DataGridViewRow>().FirstOrDefault(fila => (string)fila.Cells[0].Value == "BARRA");
                    if (barra is null)
                    {
                        return false;
                    }

                    puntos.Sort(puntos.Columns[0], System.ComponentModel.ListSortDirection.Ascending);
                    puntos.CurrentCell = barra.Cells[0];
                    Ui.Find<ComboBox>(dialogo, "cmbImpresora").SelectedItem = "CAJA";
                    Ui.Find<Button>(dialogo, "btnGuardar").PerformClick();
                    return true;
                });
                Ui.Find<Button>(form, "btnPuntosImpresoras").PerformClick();
            });
            var puntos = await api.GetAsync<PuntoImpresionRecord>("PuntosImpresion");
            Assert.Equal("CAJA", puntos.Single(punto => punto.nombre == "BARRA").impresora);
            // COCINA must keep its printer, which shows that only the selected row was changed.
            Assert.Equal("COCINA", puntos.Single(punto => punto.nombre == "COCINA").impresora);

            // A new processor is initialized after the save so that it loads the changed mapping.
            var procesador = new LegacyPrinterProcessor(ApiPos.Settings());
            await procesador.InitializeAsync();
            var marca = Spool.Marca("CAJA.prn");
            // Sale 40 gets a detail line for point BARRA, and then its comanda header is posted.
            // Its ticket should now be written to CAJA.prn.
            await ApiPos.PostAsync("VDetalleComandas", new { idVenta = 40, nombreProducto = "Cerveza", unidad = 1, nombrePunto = "BARRA" });
            await ApiPos.PostAsync("VImprecionComandaAdd", new { id = 40, nombreMesa = "Barra 1", nombreMesero = "Ana" });
            await procesador.ProcessPendingAsync();
            Assert.Contains("Cerveza", Spool.Desde("CAJA.prn", marca));
        }
        finally
        {
            // Record 2 is patched back to printer BARRA, undoing this test's change.
            await api.PatchAsync("PuntosImpresion", 2, new { impresora = "BARRA" });
        }
    }
}
