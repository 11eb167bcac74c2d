/*
 * Drives startup on the UI thread. It shows the splash, checks for a local database configuration
 * on a worker thread, and then either asks for a database name or loads the settings and builds
 * the main form. Submitting a name saves it, reloads the settings and resumes the same path.
 * Failures are logged and turn the splash back into its entry panel so the user can retry. The
 * thread ends either when the splash closes before any main form exists, or later when the main
 * form closes.
 */
namespace Server_Printer
{
    // Controla el arranque: splash → ventana de error o ventana principal.
    sealed class StartupApplicationContext : ApplicationContext
    {
        #region Campos

        private readonly SplashForm _splash;

        #endregion

        #region Constructor
        public StartupApplicationContext()
        {
            _splash = new SplashForm();
            // The work starts on Shown rather than in the constructor, so it only begins once the
            // splash window exists on screen.
            _splash.Shown += Splash_Shown;
            _splash.FormClosed += Splash_FormClosed;
            _splash.DatabaseSubmitted += Splash_DatabaseSubmitted;
            _splash.Show();
        }
        #endregion

        #region Secuencia de arranque
        /// <summary>
        /// An exception escaping an async void handler would be rethrown on the UI thread, so the
        /// whole sequence sits inside the try.
        /// </summary>
        private async void Splash_Shown(object? sender, EventArgs e)
        {
            try
            {
                _splash.ShowLoadingState("Validando configuracion local...");
                // The awaited delay returns control to the message loop, giving the loading text a
                // chance to paint before the checks begin.
                await Task.Delay(200);

                if (await Task.Run(SettingsLoader.NeedsDatabaseConfiguration))
                {
                    _splash.ShowSetupState("Ingrese la base de datos para continuar con la activacion del servidor.");
                    return;
                }

                var settings = await Task.Run(SettingsLoader.Load);
                _splash.SetDatabaseName(settings.DbBase);
                await ContinueStartupAsync(settings);
            }
            catch (Exception ex)
            {
                AppLog.Write("Error al validar configuracion local: " + ex);
                _splash.ShowSetupState(UserFacingErrorFormatter.BuildStartupMessage(ex, null, "No fue posible validar la configuracion local."));
            }
        }

        private async void Splash_DatabaseSubmitted(string databaseName)
        {
            try
            {
                _splash.ShowLoadingState("Guardando configuracion local...");
                // The name is saved synchronously before Load runs, so Load reads the name that
                // was just entered.
                SettingsLoader.SaveDatabaseName(databaseName);

                _splash.ShowLoadingState("Validando base de datos configurada...");
                await Task.Delay(150);

                var settings = await Task.Run(SettingsLoader.Load);
                await ContinueStartupAsync(settings);
            }
            catch (Exception ex)
            {
                AppLog.Write("Error al guardar configuracion inicial: " + ex);
                _splash.ShowSetupState(UserFacingErrorFormatter.BuildStartupMessage(
                    ex,
                    null,
                    "No se pudo completar la configuracion de la base de datos. Revise el nombre ingresado e intente nuevamente."));
            }
        }

        private async Task ContinueStartupAsync(PrinterSettingsModel settings)
        {
            _splash.ShowLoadingState("Cargando configuracion de la empresa...");
            await Task.Delay(120);

            Form1 mainForm;
            try
            {
                mainForm = new Form1(settings);
                _splash.ShowLoadingState("Preparando servicios de impresion...");
                await mainForm.InitializeAsync();
            }
            catch (Exception ex)
            {
                AppLog.Write("Error al cargar configuracion principal: " + ex);
                // The splash stays open in its entry state with the current name prefilled.
                // Correcting the name raises DatabaseSubmitted, which runs this method again.
                _splash.ShowConnectionErrorState(
                    UserFacingErrorFormatter.BuildStartupMessage(ex, settings, "No fue posible cargar la configuracion principal desde SQL Server."),
                    settings.DbBase);
                return;
            }

            _splash.ShowLoadingState("Finalizando inicio...");
            await Task.Delay(120);

            // MainForm is set and the close handler is removed before the splash closes. Without
            // both steps, Splash_FormClosed would call ExitThread and end the application.
            MainForm = mainForm;
            mainForm.FormClosed += (_, _) => ExitThread();
            _splash.FormClosed -= Splash_FormClosed;
            _splash.Close();
            mainForm.Show();
            mainForm.StartInBackground();
        }

        private void Splash_FormClosed(object? sender, FormClosedEventArgs e)
        {
            // MainForm is still null only when startup has not finished, for example after
            // Cancelar.
            if (MainForm is null)
            {
                ExitThread();
            }
        }
        #endregion
    }
}
