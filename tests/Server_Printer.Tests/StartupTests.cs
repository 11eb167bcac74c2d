/*
 * Exercises the startup flow on the Ui helper's single message-pump thread. Each test first
 * deletes or writes the settings file and then builds StartupApplicationContext. It pumps until
 * the splash's setup panel shows, clicks its buttons, and pumps again until a main form appears or
 * the context exits.
 */
namespace Server_Printer.Tests;

public class StartupTests
{
    private static SplashForm SplashEnConfiguracion()
    {
        // Exactly one splash form must be open.
        var splash = Application.OpenForms.OfType<SplashForm>().Single();
        // Setup is shown only after startup decides configuration is needed, so the test pumps
        // messages until the panel is visible.
        Ui.Pump(() => Ui.Find<Panel>(splash, "pnlSetup").Visible);
        return splash;
    }

    [Fact]
    public void PrimerInicio_RechazaNombreVacio_GuardaLaBase_YAbreLaVentanaPrincipal()
    {
        // With no settings file, startup behaves as a first run.
        File.Delete(SettingsLoader.GetSettingsPath());
        Ui.Run(() =>
        {
            // The closer is installed before the context opens so the validation message box is
            // captured.
            var mensajes = Ui.CerrarMensajes();
            var context = new StartupApplicationContext();
            var splash = SplashEnConfiguracion();

            Ui.Find<Button>(splash, "btnGuardar").PerformClick();
            Ui.Pump(() => mensajes.Count > 0);
            Assert.Equal("Ingrese el nombre de la base de datos.", mensajes.Single());
            // An empty name must not create the settings file.
            Assert.False(File.Exists(SettingsLoader.GetSettingsPath()));

            Ui.Find<TextBox>(splash, "txtDatabase").Text = "DemoDB";
            Ui.Find<Button>(splash, "btnGuardar").PerformClick();
            // Pumps until startup has created the main form.
            Ui.Pump(() => context.MainForm is not null);
            using var principal = context.MainForm!;
            Assert.Equal("DemoDB", SettingsLoader.LoadDbJsonOnly().DbBase);
            Assert.Equal("DemoDB", Ui.Find<TextBox>(principal, "txtDb").Text);
            Assert.Equal("http://127.0.0.1:5080/ApiPOS", Ui.Find<TextBox>(principal, "txtApi").Text);
            Assert.Equal("SI", Ui.Find<Label>(principal, "lblMeserosCompartidosValue").Text);
            Assert.EndsWith("?db=DemoDB", Ui.Find<LinkLabel>(principal, "linkLabel").Text);
            Assert.NotNull(Ui.Find<PictureBox>(principal, "pbImagen").Image);
            // The log shows that the connection settings were applied during startup.
            Assert.Contains("DBConexion aplicada: ServidorImpresora=True", Ui.Find<TextBox>(principal, "txtLog").Text);
        });
    }

    [Fact]
    public void PrimerInicio_Cancelar_TerminaElPrograma()
    {
        File.Delete(SettingsLoader.GetSettingsPath());
        Ui.Run(() =>
        {
            var context = new StartupApplicationContext();
            var terminado = false;
            // ThreadExit is the signal that the application context has ended.
            context.ThreadExit += (_, _) => terminado = true;
            Ui.Find<Button>(SplashEnConfiguracion(), "btnCancelar").PerformClick();
            Ui.Pump(() => terminado);
        });
    }

    [Fact]
    public void BaseDesconocida_MuestraConexionNoDisponible_YElNombreCorregidoInicia()
    {
        // A saved but unknown database makes startup reach the API and fail there, which leads
        // back to the setup panel.
        SettingsLoader.SaveDatabaseName("BaseInexistente");
        Ui.Run(() =>
        {
            var context = new StartupApplicationContext();
            var splash = SplashEnConfiguracion();
            Assert.Equal("Conexion no disponible", Ui.Find<Label>(splash, "lblSetupTitle").Text);
            Assert.Contains("respondio con informacion no valida", Ui.Find<Label>(splash, "lblSetupStatus").Text);

            Ui.Find<TextBox>(splash, "txtDatabase").Text = "DemoDB";
            Ui.Find<Button>(splash, "btnGuardar").PerformClick();
            Ui.Pump(() => context.MainForm is not null);
            // The main form is disposed explicitly so it does not remain open.
            context.MainForm!.Dispose();
        });
    }

    [Fact]
    public void SettingsLoader_SinDbJsonPideConfiguracion_YLeeElNombreGuardadoSinEspacios()
    {
        File.Delete(SettingsLoader.GetSettingsPath());
        Assert.True(SettingsLoader.NeedsDatabaseConfiguration());

        // Surrounding spaces are expected to be trimmed from the stored name.
        SettingsLoader.SaveDatabaseName("  DemoDB  ");
        Assert.False(SettingsLoader.NeedsDatabaseConfiguration());
        Assert.Equal("DemoDB", SettingsLoader.Load().DbBase);
    }
}
