/*
 * Builds settings from two JSON files. A bundled file beside the executable supplies everything,
 * and a database file in a fixed folder supplies only the database name, which overrides DbBase
 * when it is non-blank. A missing file of either kind yields defaults, while malformed JSON lets
 * the deserializer's exception propagate.
 */
using System.Text.Json.Serialization;

namespace Server_Printer;

internal static class SettingsLoader
{
    private const string DbJsonFolderPath = @"C:\SolleLin_JSON";
    private const string DbJsonPath = @"C:\SolleLin_JSON\DBJson.json";
    private const string AppSettingsFileName = "server-printer.settings.json";

    /// <summary>
    /// Returns the path of the database file, not the path of the bundled file.
    /// </summary>
    public static string GetSettingsPath() => DbJsonPath;

    public static PrinterSettingsModel Load()
    {
        var settings = LoadBundledSettings();
        var dbSettings = LoadDbJsonOnly();
        if (!string.IsNullOrWhiteSpace(dbSettings.DbBase))
        {
            settings.DbBase = dbSettings.DbBase;
        }

        return settings;
    }

    /// <summary>
    /// Checks only the database file, ignoring any DbBase from the bundled file, and throws when
    /// the name it holds is blank.
    /// </summary>
    public static PrinterSettingsModel EnsureConfigured(IWin32Window? owner = null)
    {
        var settings = LoadDbJsonOnly();
        if (HasValidDatabase(settings))
        {
            return settings;
        }

        throw new InvalidOperationException("No se configuro una base de datos para Server_Printer.");
    }

    public static bool NeedsDatabaseConfiguration()
    {
        // Unlike EnsureConfigured, this also accepts a DbBase that comes only from the bundled
        // file.
        return !HasValidDatabase(Load());
    }

    public static void SaveDatabaseName(string databaseName)
    {
        // Rewrites the whole file with just the trimmed name, creating the folder first if it does
        // not exist.
        var dbJson = new DbJsonRecord { DBBase = databaseName.Trim() };
        var json = System.Text.Json.JsonSerializer.Serialize(dbJson, JsonOptions.Default);
        Directory.CreateDirectory(DbJsonFolderPath);
        File.WriteAllText(DbJsonPath, json);
    }

    public static bool HasValidDatabase(PrinterSettingsModel settings)
    {
        return !string.IsNullOrWhiteSpace(settings.DbBase);
    }

    public static PrinterSettingsModel LoadDbJsonOnly()
    {
        if (!File.Exists(DbJsonPath))
        {
            return new PrinterSettingsModel();
        }

        var json = File.ReadAllText(DbJsonPath);
        // A file that contains JSON null deserializes to null, and MapDbJsonSettings turns that
        // into an empty DbBase.
        var dbJson = System.Text.Json.JsonSerializer.Deserialize<DbJsonRecord>(json, JsonOptions.Default);
        return MapDbJsonSettings(dbJson);
    }

    private static PrinterSettingsModel MapDbJsonSettings(DbJsonRecord? dbJson)
    {
        return new PrinterSettingsModel
        {
            DbBase = dbJson?.DBBase?.Trim() ?? string.Empty,
            TipoQr = "Comanda"
        };
    }

    private static PrinterSettingsModel LoadBundledSettings()
    {
        var path = Path.Combine(AppContext.BaseDirectory, AppSettingsFileName);
        if (!File.Exists(path))
        {
            return new PrinterSettingsModel();
        }

        var json = File.ReadAllText(path);
        var settings = System.Text.Json.JsonSerializer.Deserialize<PrinterSettingsModel>(json, JsonOptions.Default);
        // A bundled file that holds JSON null also falls back to the defaults.
        return settings ?? new PrinterSettingsModel();
    }

    private sealed class DbJsonRecord
    {
        public string? DBBase { get; set; }
    }
}
