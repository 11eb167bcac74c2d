/*
 * Checks a JSON manifest over HTTP for a newer published version and, when one exists, hands
 * installation to a temporary PowerShell script that runs after this process exits.
 * CheckForAvailableUpdateAsync returns null when updates are disabled or the published version is
 * not newer, and it throws on HTTP or manifest errors. Otherwise it returns a
 * ServerPrinterAvailableUpdate that LaunchUpdater consumes. LaunchUpdater only starts the script
 * and neither waits for nor reports the installer's outcome.
 */
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace Server_Printer;

internal sealed class ServerPrinterAutoUpdate
{
    private readonly PrinterSettingsModel _settings;
    /// <summary>
    /// One client serves the whole lifetime of this object, and any request that takes longer than
    /// 20 seconds is cancelled.
    /// </summary>
    private readonly HttpClient _httpClient = new()
    {
        Timeout = TimeSpan.FromSeconds(20)
    };

    public ServerPrinterAutoUpdate(PrinterSettingsModel settings)
    {
        _settings = settings;
    }

    public bool IsEnabled => _settings.AutoUpdateEnabled && !string.IsNullOrWhiteSpace(_settings.UpdateManifestUrl);

    /// <summary>
    /// Floors the interval at 15 minutes: a setting of 5 gives 15 minutes, and the default of 360
    /// gives six hours.
    /// </summary>
    public TimeSpan CheckInterval => TimeSpan.FromMinutes(Math.Max(15, _settings.UpdateCheckIntervalMinutes));

    public string CurrentVersionText => GetCurrentVersion().ToString(3);

    public async Task<ServerPrinterAvailableUpdate?> CheckForAvailableUpdateAsync(CancellationToken cancellationToken = default)
    {
        if (!IsEnabled)
        {
            return null;
        }

        using var request = new HttpRequestMessage(HttpMethod.Get, _settings.UpdateManifestUrl);
        // No-cache asks intermediaries for a fresh copy, so a newly published manifest is seen at
        // once.
        request.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true };

        using var response = await _httpClient.SendAsync(request, cancellationToken);
        // The body is read before the status check so that the failure message can include up to
        // 240 characters of the server's reply.
        var rawManifest = await response.Content.ReadAsStringAsync(cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            throw new HttpRequestException(
                $"No se pudo consultar el manifiesto de actualizacion ({(int)response.StatusCode}). Respuesta: {Shorten(rawManifest)}");
        }

        var manifest = JsonSerializer.Deserialize<UpdateManifestDto>(rawManifest, JsonOptions.Default);
        if (manifest is null)
        {
            throw new InvalidOperationException("El manifiesto de actualizacion esta vacio.");
        }

        if (string.IsNullOrWhiteSpace(manifest.Version))
        {
            throw new InvalidOperationException("El manifiesto de actualizacion no contiene el campo version.");
        }

        if (string.IsNullOrWhiteSpace(manifest.InstallerUrl))
        {
            throw new InvalidOperationException("El manifiesto de actualizacion no contiene el campo installerUrl.");
        }

        if (!Version.TryParse(manifest.Version.Trim(), out var publishedVersion))
        {
            throw new InvalidOperationException($"La version publicada '{manifest.Version}' no es valida.");
        }

        if (!Uri.TryCreate(manifest.InstallerUrl.Trim(), UriKind.Absolute, out var installerUri))
        {
            throw new InvalidOperationException("La URL del instalador publicada no es valida.");
        }

        var currentVersion = GetCurrentVersion();
        if (publishedVersion <= currentVersion)
        {
            return null;
        }

        return new ServerPrinterAvailableUpdate(
            publishedVersion.ToString(3),
            publishedVersion,
            installerUri.ToString(),
            manifest.Notes?.Trim());
    }

    public bool LaunchUpdater(ServerPrinterAvailableUpdate update)
    {
        var currentExePath = Application.ExecutablePath;
        if (string.IsNullOrWhiteSpace(currentExePath) || !File.Exists(currentExePath))
        {
            return false;
        }

        var scriptPath = Path.Combine(
            Path.GetTempPath(),
            $"ServerPrinterUpdate_{update.VersionText}_{Guid.NewGuid():N}.ps1");

        // Passing this process id lets the script wait for the application to exit before it runs
        // the installer.
        var script = BuildPowerShellScript(update, currentExePath, Environment.ProcessId);
        File.WriteAllText(scriptPath, script, Encoding.UTF8);

        // Bypass lifts the script execution policy for this one run. The started process is not
        // awaited, so true means only that PowerShell was launched.
        Process.Start(new ProcessStartInfo
        {
            FileName = "powershell.exe",
            Arguments = $"-NoProfile -ExecutionPolicy Bypass -WindowStyle Hidden -File \"{scriptPath}\"",
            UseShellExecute = true,
            CreateNoWindow = true
        });

        return true;
    }

    private static Version GetCurrentVersion()
    {
        // Falls back to 1.0.0 when the assembly name carries no version.
        return Assembly.GetExecutingAssembly().GetName().Version ?? new Version(1, 0, 0);
    }

    private static string BuildPowerShellScript(ServerPrinterAvailableUpdate update, string currentExePath, int currentProcessId)
    {
        var escapedCurrentExe = EscapePowerShell(currentExePath);
        var escapedInstallerUrl = EscapePowerShell(update.InstallerUrl);
        var escapedVersion = EscapePowerShell(update.VersionText);

        // Doubled braces and doubled quotes in this verbatim interpolated string become literal
        // characters in the script. The script waits up to 180 seconds for the given process id,
        // downloads the installer to the temp folder and runs it elevated and silent. It restarts
        // the application only when the installer exits with code 0, and it appends each step or
        // failure to a log file in the same fixed folder that SettingsLoader uses.
        return $@"$ErrorActionPreference = 'Stop'
$ProgressPreference = 'SilentlyContinue'
$logDir = 'C:\SolleLin_JSON'
$logPath = Join-Path $logDir 'ServerPrinterUpdater.log'
New-Item -ItemType Directory -Path $logDir -Force | Out-Null

function Write-Log([string]$message) {{
    Add-Content -Path $logPath -Value (""[$(Get-Date -Format 'yyyy-MM-dd HH:mm:ss')] "" + $message)
}}

try {{
    Write-Log 'Actualizador iniciado.'

    if (Get-Process -Id {currentProcessId} -ErrorAction SilentlyContinue) {{
        Write-Log 'Esperando cierre de Server_Printer.'
        Wait-Process -Id {currentProcessId} -Timeout 180 -ErrorAction SilentlyContinue
    }}

    $installerUrl = '{escapedInstallerUrl}'
    $targetExe = '{escapedCurrentExe}'
    $installerPath = Join-Path $env:TEMP ('ServerPrinter_Update_{escapedVersion}.exe')

    Write-Log ('Descargando instalador: ' + $installerUrl)
    Invoke-WebRequest -Uri $installerUrl -OutFile $installerPath

    Write-Log ('Ejecutando instalador: ' + $installerPath)
    $install = Start-Process -FilePath $installerPath -ArgumentList '/VERYSILENT /SUPPRESSMSGBOXES /NORESTART /SP-' -Verb RunAs -PassThru -Wait
    Write-Log ('Codigo de salida del instalador: ' + $install.ExitCode)

    if ($install.ExitCode -ne 0) {{
        throw ('El instalador finalizo con codigo ' + $install.ExitCode)
    }}

    Start-Sleep -Seconds 2
    Write-Log ('Reiniciando aplicacion: ' + $targetExe)
    Start-Process -FilePath $targetExe
}}
catch {{
    Write-Log ('Fallo durante la actualizacion: ' + $_.Exception.Message)
}}
";
    }

    /// <summary>
    /// The values go inside single-quoted PowerShell literals, where a quote is written twice:
    /// C:\Apps\Chef's\app.exe becomes C:\Apps\Chef''s\app.exe.
    /// </summary>
    private static string EscapePowerShell(string value)
    {
        return value.Replace("'", "''");
    }

    private static string Shorten(string? value, int maxLength = 240)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return string.Empty;
        }

        // Only Environment.NewLine sequences are collapsed. A 300-character reply becomes its
        // first 240 characters plus "...", 243 characters in all.
        var compact = value.Replace(Environment.NewLine, " ").Trim();
        return compact.Length <= maxLength
            ? compact
            : $"{compact[..maxLength]}...";
    }

    private sealed class UpdateManifestDto
    {
        public string? Version { get; set; }
        public string? InstallerUrl { get; set; }
        public string? Notes { get; set; }
    }
}

/// <summary>
/// VersionText is the three-part form of Version, InstallerUrl is the parsed absolute URI written
/// back out as a string, and Notes is trimmed or null.
/// </summary>
internal sealed record ServerPrinterAvailableUpdate(
    string VersionText,
    Version Version,
    string InstallerUrl,
    string? Notes);
