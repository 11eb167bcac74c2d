/*
 * Runs the main window of a print server that lives in the system tray. A timer repeatedly asks a
 * LegacyPrinterProcessor to process pending work. The window shows the current settings and a QR
 * code built from the database name, and it checks for updates and can launch an updater.
 * InitializeAsync must run once after construction; it prepares the processor, creates the
 * updater, builds the tray icon, processes pending work and only then starts the timer. Each tick
 * runs processing on the thread pool and then, back on the UI thread, tracks connection loss and
 * recovery. Closing the window hides it unless ExitApplicationAsync allowed the close.
 */
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using QRCoder;
using System.Reflection;
using System.Text.Json;
namespace Server_Printer
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Starts with one free slot, so at most one tick can process at a time. A tick that finds
        /// the slot taken returns at once instead of waiting.
        /// </summary>
        private readonly SemaphoreSlim _tickLock = new(1, 1);
        /// <summary>
        /// The same settings object is shared with the processor, the update checker and both
        /// dialogs, so changes made by any of them are seen everywhere.
        /// </summary>
        private readonly PrinterSettingsModel _settings;
        private readonly LegacyPrinterProcessor _processor;
        private NotifyIcon? _trayIcon;
        private ContextMenuStrip? _trayMenu;
        private bool _allowClose;
        /// <summary>
        /// Starts as true so the service is active from startup. timer1_Tick and its finally block
        /// read this flag to decide whether to process and whether to restart the timer.
        /// </summary>
        private bool _isRunning = true;
        private Icon? _trayAppIcon;
        /// <summary>
        /// Set by the first connection failure in a run of failures and cleared by
        /// HandleConnectionRecovered. This way a failure streak produces one warning and one
        /// recovery notice.
        /// </summary>
        private bool _connectionIssueActive;
        private static readonly Color ValmerixBlue = Color.FromArgb(17, 78, 146);
        private static readonly Color ValmerixAccent = Color.FromArgb(0, 168, 225);
        private string? _lastConnectionError;
        /// <summary>
        /// Only the most recent balloon key and its time are kept. Alternating keys A, B, A
        /// therefore each show, while A followed by A within the window shows once.
        /// </summary>
        private string? _lastBalloonErrorKey;
        private DateTime _lastBalloonErrorAtUtc;
        private static readonly TimeSpan RepeatedBalloonWindow = TimeSpan.FromMinutes(2);
        private ServerPrinterAutoUpdate? _autoUpdate;
        /// <summary>
        /// MinValue makes the first scheduled check due immediately, until ScheduleNextUpdateCheck
        /// sets a real time.
        /// </summary>
        private DateTime _nextUpdateCheckAtUtc = DateTime.MinValue;
        /// <summary>
        /// The two flags below keep update checks from overlapping. Once an installer has been
        /// launched, the second flag blocks every later check.
        /// </summary>
        private bool _updateCheckInProgress;
        private bool _updateInstallationInProgress;
        internal Form1(PrinterSettingsModel settings)
        {
            InitializeComponent();
            _settings = settings;
            _processor = new LegacyPrinterProcessor(_settings);
            // The log handler is subscribed before any processor call, so messages from
            // initialization already reach the log box.
            _processor.LogGenerated += AppendLog;
            StyleCorporateControls();
        }
        internal async Task InitializeAsync()
        {
            // The first refresh shows the loaded settings before the processor initializes. The
            // second refresh below shows whatever _settings holds after that initialization.
            RefreshUiFromSettings();
            txtConfigPath.Text = SettingsLoader.GetSettingsPath();
            AppendLog($"Archivo de base: {txtConfigPath.Text}");
            AppendLog($"Base configurada: {_settings.DbBase}");
            AppendLog($"API inicial: {_settings.UrlApi}");
            // A temporary updater object is used only to read the version text for the log. The
            // real one is created after the processor is initialized.
            AppendLog($"Version actual: {new ServerPrinterAutoUpdate(_settings).CurrentVersionText}");
            await _processor.InitializeAsync();
            _autoUpdate = new ServerPrinterAutoUpdate(_settings);
            RefreshUiFromSettings();
            AppendLog($"Servidor impresora habilitado: {_settings.ServidorImpresora}");
            // The interval is floored at 500 ms: a PollingIntervalMs of 200 becomes 500, while
            // 2000 stays 2000.
            timer1.Interval = Math.Max(500, _settings.PollingIntervalMs);
            InitializeTray();
            LoadInstalledPrinters();
            HideToTray();
            // Pending work is processed once, awaited, before the timer starts, so no tick runs
            // during this first pass.
            await RunInitialProcessingAsync();
            timer1.Start();
            UpdateStatus();
            // Schedules the next check 15 seconds out and also starts one check now without
            // waiting for it. If that check succeeds, it replaces the schedule with the updater's
            // CheckInterval.
            ScheduleNextUpdateCheck(TimeSpan.FromSeconds(15));
            _ = CheckForUpdatesAsync(manual: false);
        }
        private async void Form1_Load(object sender, EventArgs e)
        {
            // RefreshUiFromSettings fills txtDb from DbBase. A non-blank value therefore means
            // InitializeAsync already ran before the form loaded.
            if (string.IsNullOrWhiteSpace(txtDb.Text))
            {
                await InitializeAsync();
            }
        }
        private void InitializeTray()
        {
            // Reuses a resolved icon if one already exists. The form icon is replaced only when
            // the designer left it null.
            _trayAppIcon ??= ResolveTrayIcon();
            Icon ??= _trayAppIcon;

            _trayMenu = new ContextMenuStrip();
            _trayMenu.Items.Add("Abrir", null, (_, _) => ShowFromTray());
            _trayMenu.Items.Add("Iniciar", null, (_, _) => StartService());
            _trayMenu.Items.Add("Detener", null, (_, _) => StopService());
            // The update and exit items use async handlers. Their exceptions therefore surface on
            // the UI thread rather than being returned to a caller.
            _trayMenu.Items.Add("Buscar actualizacion", null, async (_, _) => await CheckForUpdatesAsync(manual: true));
            _trayMenu.Items.Add(new ToolStripSeparator());
            _trayMenu.Items.Add("Salir", null, async (_, _) => await ExitApplicationAsync());
            _trayIcon = new NotifyIcon
            {
                ContextMenuStrip = _trayMenu,
                Text = "Servidor de impresoras - VALMERIX PC",
                Icon = _trayAppIcon,
                Visible = true
            };
            _trayIcon.DoubleClick += (_, _) => ShowFromTray();
        }
        /// <summary>
        /// Tries the sources in order: Assets/logo.ico, then the icon associated with the
        /// executable, then the system application icon. Any exception skips straight to that last
        /// fallback.
        /// </summary>
        private static Icon ResolveTrayIcon()
        {
            try
            {
                var logoIcoPath = Path.Combine(AppContext.BaseDirectory, "Assets", "logo.ico");
                if (File.Exists(logoIcoPath))
                {
                    using var icon = new Icon(logoIcoPath);
                    // Returns a clone because the loaded icon is disposed when the using block
                    // ends.
                    return (Icon)icon.Clone();
                }
                var appPath = Application.ExecutablePath;
                if (!string.IsNullOrWhiteSpace(appPath) && File.Exists(appPath))
                {
                    var icon = Icon.ExtractAssociatedIcon(appPath);
                    if (icon is not null)
                    {
                        return (Icon)icon.Clone();
                    }
                }
            }
            catch
            {
            }
            return (Icon)SystemIcons.Application.Clone();
        }
        private void LoadInstalledPrinters()
        {
            // Clears the list first, so repeated calls from the refresh button do not add
            // duplicates.
            listPrinters.Items.Clear();
            foreach (string printer in PrinterSettings.InstalledPrinters)
            {
                listPrinters.Items.Add(printer);
            }
        }
        /// <summary>
        /// Styles the DB connection button with a solid blue background and the two static colors
        /// swapping on hover. The printer points button gets a white face with a blue outline.
        /// </summary>
        private void StyleCorporateControls()
        {
            btnEditarDbConexion.FlatStyle = FlatStyle.Flat;
            btnEditarDbConexion.FlatAppearance.BorderSize = 0;
            btnEditarDbConexion.BackColor = ValmerixBlue;
            btnEditarDbConexion.ForeColor = Color.White;
            btnEditarDbConexion.Font = new Font("Segoe UI Semibold", 9.5F, FontStyle.Bold);
            btnEditarDbConexion.TextAlign = ContentAlignment.MiddleLeft;
            btnEditarDbConexion.TextImageRelation = TextImageRelation.ImageBeforeText;
            btnEditarDbConexion.Padding = new Padding(10, 0, 10, 0);
            btnEditarDbConexion.ImageAlign = ContentAlignment.MiddleLeft;
            btnEditarDbConexion.Image = LoadButtonLogo();
            btnEditarDbConexion.MouseEnter += (_, _) => btnEditarDbConexion.BackColor = ValmerixAccent;
            btnEditarDbConexion.MouseLeave += (_, _) => btnEditarDbConexion.BackColor = ValmerixBlue;
            btnPuntosImpresoras.FlatStyle = FlatStyle.Flat;
            btnPuntosImpresoras.FlatAppearance.BorderColor = ValmerixBlue;
            btnPuntosImpresoras.FlatAppearance.BorderSize = 1;
            btnPuntosImpresoras.BackColor = Color.White;
            btnPuntosImpresoras.ForeColor = ValmerixBlue;
            btnPuntosImpresoras.Font = new Font("Segoe UI Semibold", 9F, FontStyle.Bold);
        }
        /// <summary>
        /// Returns null when the file is missing or cannot be read, in which case the button shows
        /// text only.
        /// </summary>
        private static Bitmap? LoadButtonLogo()
        {
            try
            {
                var logoIcoPath = Path.Combine(AppContext.BaseDirectory, "Assets", "logo.ico");
                if (File.Exists(logoIcoPath))
                {
                    // Asks for the 24x24 image from the .ico file, which keeps the bitmap sized to
                    // fit the 34-pixel-high button.
                    using var icon = new Icon(logoIcoPath, new Size(24, 24));
                    return icon.ToBitmap();
                }
            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// Rebuilds everything derived from _settings, including the QR image and the link. It is
        /// called again after DBConexion is edited.
        /// </summary>
        private void RefreshUiFromSettings()
        {
            txtDb.Text = _settings.DbBase;
            txtApi.Text = _settings.UrlApi;
            lblVersionValue.Text = GetDisplayVersion();
            lblMeserosCompartidosValue.Text = _settings.MeserosCompartidos ? "SI" : "NO";
            lblMeserosCompartidosValue.ForeColor = _settings.MeserosCompartidos ? Color.ForestGreen : Color.DarkOrange;
            var qrUrl = BuildQrUrl();
            GenerateQr(qrUrl);
            linkLabel.Text = qrUrl;
            linkLabel.Links.Clear();
            // The single link covers the whole text, and its LinkData carries the URL that
            // linkLabel_LinkClicked opens.
            linkLabel.Links.Add(0, qrUrl.Length, qrUrl);
        }
        private string BuildQrUrl()
        {
            // The database name is trimmed and percent-encoded. For example, " Mi Base " becomes
            // "Mi%20Base". A blank name leaves the db parameter empty.
            var dbEscapada = string.IsNullOrWhiteSpace(_settings.DbBase)
                ? string.Empty
                : Uri.EscapeDataString(_settings.DbBase.Trim());
            return $"https://pos.cajapos.example/cajapos/Default.aspx?db={dbEscapada}";
        }
        private static string GetDisplayVersion()
        {
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            if (version is null)
            {
                return "0.0.0";
            }
            return $"{version.Major}.{version.Minor}.{version.Build}";
        }
        private void GenerateQr(string url)
        {
            // The previous QR bitmap is disposed before it is replaced, so repeated refreshes do
            // not pile up images.
            pbImagen.Image?.Dispose();
            using var qrGenerator = new QRCodeGenerator();
            // Uses the highest error-correction level (H). The graphic draws 10 pixels per module
            // with a quiet zone, and the PictureBox zooms it to fit.
            using var qrCodeData = qrGenerator.CreateQrCode(new PayloadGenerator.Url(url), QRCodeGenerator.ECCLevel.H);
            using var qrCode = new QRCode(qrCodeData);
            pbImagen.Image = qrCode.GetGraphic(10, Color.Black, Color.White, drawQuietZones: true);
        }
        private void HideToTray()
        {
            // Turns the tray icon off and on again with its icon reassigned, so it is shown again
            // with the resolved icon. ShowInTaskbar is false, so the hidden window leaves no
            // taskbar entry.
            if (_trayIcon is not null)
            {
                _trayIcon.Visible = false;
                _trayIcon.Icon = _trayAppIcon ?? ResolveTrayIcon();
                _trayIcon.Visible = true;
            }
            ShowInTaskbar = false;
            Hide();
        }
        internal void StartInBackground()
        {
            HideToTray();
            _trayIcon?.ShowBalloonTip(1200, "Servidor Printer", "Server Printer se esta ejecutando en segundo plano.", ToolTipIcon.Info);
        }
        private void ShowFromTray()
        {
            ShowInTaskbar = true;
            if (WindowState == FormWindowState.Minimized)
            {
                WindowState = FormWindowState.Normal;
            }
            Show();
            // Setting TopMost on and then off brings the window above other applications without
            // leaving it pinned on top.
            TopMost = true;
            TopMost = false;
            Activate();
            BringToFront();
            Focus();
        }
        /// <summary>
        /// Sets the flag and starts the timer. The next tick then processes pending work again.
        /// </summary>
        private void StartService()
        {
            _isRunning = true;
            timer1.Start();
            UpdateStatus();
            _trayIcon?.ShowBalloonTip(1200, "Servidor Printer", "Servicio INICIADO.", ToolTipIcon.Info);
        }
        private void StopService()
        {
            // A tick that is already running still finishes. Its finally block sees the flag is
            // false and leaves the timer stopped.
            _isRunning = false;
            timer1.Stop();
            UpdateStatus();
            _trayIcon?.ShowBalloonTip(1200, "Servidor Printer", "Servicio DETENIDO.", ToolTipIcon.Warning);
        }
        private async Task ExitApplicationAsync()
        {
            // Setting _allowClose makes OnFormClosing let Close proceed instead of hiding to the
            // tray. The tray icon is hidden first so it does not linger after exit.
            _allowClose = true;
            timer1.Stop();
            // The null-forgiving operator assumes InitializeTray has already run.
            _trayIcon!.Visible = false;
            await Task.CompletedTask;
            Close();
        }
        private void UpdateStatus()
        {
            lblStatusValue.Text = _isRunning ? "Activo" : "Detenido";
            lblStatusValue.ForeColor = _isRunning ? Color.ForestGreen : Color.DarkOrange;
        }
        private void AppendLog(string message)
        {
            // Processor log events may be raised off the UI thread. BeginInvoke re-posts the call
            // to the UI thread without blocking the sender.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => AppendLog(message)));
                return;
            }
            // Each message goes to AppLog and is also appended to the on-screen log.
            AppLog.Write(message);
            txtLog.AppendText(message + Environment.NewLine);
        }
        private async Task RunInitialProcessingAsync()
        {
            try
            {
                // When ServidorImpresora is off, only a log line is written. The timer is still
                // started later, and each tick then logs that it was skipped.
                if (!_settings.ServidorImpresora)
                {
                    AppendLog("La opcion ServidorImpresora esta desactivada en DBConexion.");
                    return;
                }
                AppendLog("Procesando pendientes iniciales...");
                await _processor.ProcessPendingAsync();
                // A clean pass ends any connection streak that was started earlier.
                HandleConnectionRecovered();
            }
            catch (Exception ex)
            {
                // Connection-type failures are handled as a streak. Any other failure is logged
                // and shown as an error balloon.
                if (!HandleProcessingException(ex, "procesamiento inicial"))
                {
                    ShowFriendlyProcessingError(ex, "procesamiento inicial");
                }
            }
        }
        private async void timer1_Tick(object sender, EventArgs e)
        {
            if (!_isRunning)
            {
                return;
            }
            // A zero timeout makes WaitAsync return false immediately when another tick holds the
            // lock, so that tick is skipped rather than queued.
            if (!await _tickLock.WaitAsync(0))
            {
                return;
            }
            try
            {
                // The timer is stopped for the length of the work, so the next interval is counted
                // from the end of this pass rather than its start.
                timer1.Stop();
                if (!_settings.ServidorImpresora)
                {
                    AppendLog("Tick omitido: ServidorImpresora esta desactivado.");
                    return;
                }
                // Processing runs on the thread pool so the window stays responsive. Code after
                // the await resumes on the UI thread, which lets the handlers below touch UI
                // state.
                await Task.Run(async () =>
                {
                    await _processor.ProcessPendingAsync();
                });
                HandleConnectionRecovered();
                // Update checks are only attempted after a successful processing pass.
                TriggerScheduledUpdateCheck();
            }
            catch (Exception ex)
            {
                if (!HandleProcessingException(ex, "servicio de impresion"))
                {
                    ShowFriendlyProcessingError(ex, "servicio de impresion");
                }
            }
            finally
            {
                // This also runs after the early return for a disabled ServidorImpresora, so
                // polling continues. The lock is released last, after the timer is restarted.
                if (_isRunning)
                {
                    timer1.Start();
                }
                _tickLock.Release();
            }
        }
        /// <summary>
        /// Returns true when the exception counts as a connection problem, and false so the caller
        /// shows a general error instead. Only the first failure of a streak logs and shows a
        /// balloon; later ones just record the latest message.
        /// </summary>
        private bool HandleProcessingException(Exception ex, string operationName)
        {
            if (!IsConnectionException(ex))
            {
                return false;
            }
            var details = UserFacingErrorFormatter.Build(ex, _settings, true);
            _lastConnectionError = ex.GetBaseException().Message;
            if (_connectionIssueActive)
            {
                return true;
            }
            _connectionIssueActive = true;
            AppendLog($"Sin conexion durante {operationName}: {details.LogText}");
            ShowBalloonOnce(details.NotificationKey, details.BalloonText, ToolTipIcon.Warning, 3500);
            return true;
        }
        /// <summary>
        /// Does nothing unless a streak is active, so successful ticks in normal operation stay
        /// silent. The last recorded error is logged once and then cleared.
        /// </summary>
        private void HandleConnectionRecovered()
        {
            if (!_connectionIssueActive)
            {
                return;
            }
            _connectionIssueActive = false;
            var previousError = _lastConnectionError ?? "sin detalle";
            _lastConnectionError = null;
            AppendLog($"Conexion restablecida. Ultimo error registrado: {previousError}");
            _trayIcon?.ShowBalloonTip(
                2000,
                "Servidor Printer",
                "La conexion con la base de datos fue restablecida correctamente.",
                ToolTipIcon.Info);
        }
        /// <summary>
        /// Classification uses the exception type or its wording. Both the outer and the innermost
        /// message are searched case-insensitively. For example, any message that contains
        /// "timeout" or "host" counts as a connection problem.
        /// </summary>
        private static bool IsConnectionException(Exception ex)
        {
            var baseException = ex.GetBaseException();
            var message = $"{ex.Message} {baseException.Message}";
            return ex is HttpRequestException
                || ex is TaskCanceledException
                || ex is OperationCanceledException
                || baseException is HttpRequestException
                || baseException is TimeoutException
                || message.Contains("conexion", StringComparison.OrdinalIgnoreCase)
                || message.Contains("conexión", StringComparison.OrdinalIgnoreCase)
                || message.Contains("unable to connect", StringComparison.OrdinalIgnoreCase)
                || message.Contains("connection", StringComparison.OrdinalIgnoreCase)
                || message.Contains("timeout", StringComparison.OrdinalIgnoreCase)
                || message.Contains("timed out", StringComparison.OrdinalIgnoreCase)
                || message.Contains("host", StringComparison.OrdinalIgnoreCase)
                || message.Contains("network", StringComparison.OrdinalIgnoreCase)
                || message.Contains("No such host", StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Error balloons still go through ShowBalloonOnce, so the same key repeating on every tick
        /// shows once per two-minute window.
        /// </summary>
        private void ShowFriendlyProcessingError(Exception ex, string operationName)
        {
            var details = UserFacingErrorFormatter.Build(ex, _settings, false);
            AppendLog($"Error durante {operationName}: {details.LogText}");
            ShowBalloonOnce(details.NotificationKey, details.BalloonText, ToolTipIcon.Error, 3500);
        }
        /// <summary>
        /// Repeats the in-progress guards so that no fire-and-forget task is started when one would
        /// return at once.
        /// </summary>
        private void TriggerScheduledUpdateCheck()
        {
            if (_autoUpdate is null || _updateCheckInProgress || _updateInstallationInProgress)
            {
                return;
            }
            if (DateTime.UtcNow < _nextUpdateCheckAtUtc)
            {
                return;
            }
            _ = CheckForUpdatesAsync(manual: false);
        }
        private async Task CheckForUpdatesAsync(bool manual)
        {
            if (_autoUpdate is null)
            {
                return;
            }
            // A disabled updater answers only manual requests, with an informational balloon.
            // Scheduled checks return silently.
            if (!_autoUpdate.IsEnabled)
            {
                if (manual)
                {
                    ShowBalloonOnce(
                        "updates-disabled",
                        "Las actualizaciones automaticas no estan configuradas en server-printer.settings.json.",
                        ToolTipIcon.Info,
                        3000);
                }
                return;
            }
            if (_updateCheckInProgress || _updateInstallationInProgress)
            {
                return;
            }
            _updateCheckInProgress = true;
            try
            {
                AppendLog($"Consultando actualizaciones en {_settings.UpdateManifestUrl}...");
                var availableUpdate = await _autoUpdate.CheckForAvailableUpdateAsync(default);
                // The next check is scheduled only after the query succeeds. If it throws,
                // _nextUpdateCheckAtUtc stays in the past, so the next successful tick tries
                // again.
                ScheduleNextUpdateCheck(_autoUpdate.CheckInterval);
                if (availableUpdate is null)
                {
                    AppendLog("No hay nuevas actualizaciones disponibles.");
                    if (manual)
                    {
                        ShowBalloonOnce(
                            "no-update",
                            $"Server Printer ya esta actualizado. Version actual: {_autoUpdate.CurrentVersionText}.",
                            ToolTipIcon.Info,
                            2500);
                    }
                    return;
                }
                AppendLog($"Actualizacion disponible detectada: {availableUpdate.VersionText}. Instalador: {availableUpdate.InstallerUrl}");
                if (!string.IsNullOrWhiteSpace(availableUpdate.Notes))
                {
                    AppendLog($"Notas de version: {availableUpdate.Notes}");
                }
                // If the updater fails to launch, the method returns without setting the
                // installation flag, so later checks may try again.
                if (!_autoUpdate.LaunchUpdater(availableUpdate))
                {
                    ShowBalloonOnce(
                        "update-launch-failed",
                        "Se detecto una actualizacion, pero no fue posible iniciar el actualizador.",
                        ToolTipIcon.Error,
                        3500);
                    return;
                }
                // This flag is never cleared, which blocks every further check while the app shuts
                // down for installation.
                _updateInstallationInProgress = true;
                ShowBalloonOnce(
                    "update-installing",
                    $"Se encontro la version {availableUpdate.VersionText}. Server Printer se cerrara para instalarla. Si Windows solicita permisos, aceptelos para continuar.",
                    ToolTipIcon.Info,
                    5000);
                // The 1.8-second pause gives the balloon time to appear before the app exits.
                await Task.Delay(1800);
                await ExitApplicationAsync();
            }
            catch (Exception ex)
            {
                AppendLog($"No fue posible consultar actualizaciones: {ex.GetBaseException().Message}");
                if (manual)
                {
                    ShowBalloonOnce(
                        "update-check-error",
                        "No fue posible consultar actualizaciones en este momento. Revise la conexion o la URL del manifiesto.",
                        ToolTipIcon.Warning,
                        3500);
                }
            }
            finally
            {
                // Clears only the check flag; the installation flag stays set when an installer
                // was launched.
                _updateCheckInProgress = false;
            }
        }
        private void ScheduleNextUpdateCheck(TimeSpan interval)
        {
            _nextUpdateCheckAtUtc = DateTime.UtcNow.Add(interval);
        }
        /// <summary>
        /// Suppresses a balloon when its key equals the previous one and less than two minutes have
        /// passed. For example, a key shown at t=0 is muted at t=90s and shown again at t=150s.
        /// Balloons shown directly, not through this method, do not update the stored key.
        /// </summary>
        private void ShowBalloonOnce(string notificationKey, string message, ToolTipIcon icon, int timeoutMs)
        {
            var now = DateTime.UtcNow;
            if (string.Equals(_lastBalloonErrorKey, notificationKey, StringComparison.Ordinal)
                && now - _lastBalloonErrorAtUtc < RepeatedBalloonWindow)
            {
                return;
            }
            _lastBalloonErrorKey = notificationKey;
            _lastBalloonErrorAtUtc = now;
            _trayIcon?.ShowBalloonTip(timeoutMs, "Servidor Printer", message, icon);
        }
        private void btnActualizar_Click(object sender, EventArgs e)
        {
            LoadInstalledPrinters();
            AppendLog("Lista de impresoras actualizada.");
        }
        private void btnAbrirConfig_Click(object sender, EventArgs e)
        {
            // The path is quoted so that a settings path containing spaces reaches Notepad as one
            // argument.
            Process.Start(new ProcessStartInfo
            {
                FileName = "notepad.exe",
                Arguments = $"\"{SettingsLoader.GetSettingsPath()}\"",
                UseShellExecute = true
            });
        }
        private async void btnEditarDbConexion_Click(object sender, EventArgs e)
        {
            // Remembers whether polling was active, then stops it during the modal edit. If a tick
            // is running, Enabled is already false here, and that tick's finally block restarts
            // the timer instead.
            var restartTimer = timer1.Enabled && _isRunning;
            timer1.Stop();
            try
            {
                using var form = new FormDbConexionEditor(_settings);
                if (form.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                // Only an OK result continues. The processor is reinitialized even when no record
                // was saved, and the timer is restarted on every path, including cancel and
                // errors.
                if (form.SavedRecord is not null)
                {
                    _settings.ApplyDbConexion(form.SavedRecord);
                }
                await _processor.InitializeAsync();
                RefreshUiFromSettings();
                UpdateStatus();
                AppendLog("DBConexion actualizada y configuracion recargada para el proceso actual.");
            }
            catch (Exception ex)
            {
                AppendLog($"No fue posible recargar DBConexion: {ex.Message}");
                MessageBox.Show(ex.GetBaseException().Message, "Server Printer", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (restartTimer)
                {
                    timer1.Start();
                }
            }
        }
        private void btnProbar_Click(object sender, EventArgs e)
        {
            // SelectedItem is null when nothing is selected, which is caught before any print is
            // attempted.
            var printerName = listPrinters.SelectedItem as string;
            if (printerName is null)
            {
                MessageBox.Show("Seleccione una impresora.", "Server Printer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                // Builds a test ticket from the printer name and DbBase and sends it straight to
                // that printer. Failures are reported with the innermost exception message.
                var ticket = TicketFormatter.BuildPrinterTestTicket("VALMERIX PC", printerName, _settings.DbBase);
                RawPrinterHelper.SendStringToPrinter(printerName, "Prueba de impresion", ticket);
                AppendLog($"Prueba enviada correctamente a {printerName}.");
                MessageBox.Show(
                    $"Se envio una impresion de prueba a la impresora '{printerName}'.\r\n\r\nSi el comprobante sale completo y legible, la impresora esta perfecta.",
                    "Prueba de impresion",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                var details = ex.GetBaseException().Message;
                AppendLog($"Fallo la prueba de impresion en {printerName}: {details}");
                MessageBox.Show(
                    $"No fue posible imprimir en '{printerName}'.\r\n\r\nVerifique conexion, estado de la impresora y configuracion del controlador.\r\n\r\nDetalle: {details}",
                    "Alerta de impresion",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }
        private void btnPuntosImpresoras_Click(object sender, EventArgs e)
        {
            // The dialog gets the shared settings object and is disposed once it closes.
            using var form = new FormPuntosImpresoras(_settings);
            form.ShowDialog(this);
        }
        private void btnIniciar_Click(object sender, EventArgs e)
        {
            StartService();
        }
        private void btnDetener_Click(object sender, EventArgs e)
        {
            StopService();
        }
        private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Only a non-blank string set as LinkData by RefreshUiFromSettings is opened. Shell
            // execution passes it to the system's default handler.
            if (e.Link?.LinkData is not string url || string.IsNullOrWhiteSpace(url))
            {
                return;
            }
            Process.Start(new ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            });
        }
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only a close started by the user is turned into hiding to the tray. Other reasons,
            // such as Windows shutdown, and closes allowed by ExitApplicationAsync go through.
            if (!_allowClose && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                HideToTray();
                _trayIcon?.ShowBalloonTip(1200, "Servidor Printer", "Sigue ejecutandose en segundo plano.", ToolTipIcon.Info);
                return;
            }
            base.OnFormClosing(e);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // components owns timer1. The tray icon, its menu, the semaphore and the last QR
                // bitmap are not in that container, so they are disposed here by hand.
                components?.Dispose();
                _trayIcon?.Dispose();
                _trayMenu?.Dispose();
                _tickLock.Dispose();
                pbImagen.Image?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
