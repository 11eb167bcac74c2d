/*
 * Holds one flat set of printer, tax and update settings. It is first filled from JSON, where the
 * initializers below stand in for missing keys, and then overlaid by ApplyDbConexion from a
 * connection record. In that merge, most text values replace the current ones only when non-blank,
 * nullable values only when non-null, and plain booleans always replace them.
 */
using System.Text.Json.Serialization;

namespace Server_Printer;

internal sealed class PrinterSettingsModel
{
    public string Id { get; set; } = string.Empty;
    public string Servidor { get; set; } = string.Empty;
    public string UrlApi { get; set; } = "https://www.sollelin.example/ApiPOS";
    public string DbBase { get; set; } = string.Empty;
    public string RutaComanda { get; set; } = string.Empty;
    public string TipoQr { get; set; } = "Comanda";
    public bool ServidorImpresora { get; set; }
    public bool CuentaSinImpuesto { get; set; }
    public int CodigoCajonMonedero { get; set; }
    public string NombreMenuVendedor { get; set; } = "Mesero";
    public bool MostrarLogoPos { get; set; }
    public int PollingIntervalMs { get; set; } = 2000;
    public string TipoImpresora { get; set; } = string.Empty;
    public int IdTipoImpuesto { get; set; }
    public string TipoImpuesto { get; set; } = "IMPOCONSUMO";
    public string PorcentajeImpuesto { get; set; } = "0";
    public string NombreRecargo { get; set; } = "PROPINA";
    public string PorcentajePropina { get; set; } = "0";
    public bool MeserosCompartidos { get; set; }
    public bool AutoUpdateEnabled { get; set; }
    public string UpdateManifestUrl { get; set; } = string.Empty;
    public int UpdateCheckIntervalMinutes { get; set; } = 360;

    public void ApplyDbConexion(DbConexionRecord dbConexion)
    {
        if (!string.IsNullOrWhiteSpace(dbConexion.Servidor))
        {
            Servidor = dbConexion.Servidor;
        }

        if (!string.IsNullOrWhiteSpace(dbConexion.URL_api))
        {
            UrlApi = dbConexion.URL_api;
        }

        // Unlike the other text fields, RutaComanda is replaced by any non-null value, so an empty
        // string from the record clears it.
        RutaComanda = dbConexion.RutaComanda ?? RutaComanda;
        // This line and the CuentaSinImpuesto and MostrarLogoPos lines copy the record's booleans
        // unconditionally, so a false in the record resets a true loaded from JSON.
        ServidorImpresora = dbConexion.ServidorImpresora;
        CuentaSinImpuesto = dbConexion.CuentaSinImpusto;
        NombreMenuVendedor = string.IsNullOrWhiteSpace(dbConexion.NombreMenuVendedor) ? NombreMenuVendedor : dbConexion.NombreMenuVendedor;
        MeserosCompartidos = dbConexion.meserosCompartidos ?? MeserosCompartidos;
        MostrarLogoPos = dbConexion.MostrarLogoPOS;
        TipoImpresora = string.IsNullOrWhiteSpace(dbConexion.TipoImpresora) ? TipoImpresora : dbConexion.TipoImpresora;
        IdTipoImpuesto = dbConexion.IdTipoImpuesto ?? IdTipoImpuesto;
        TipoImpuesto = string.IsNullOrWhiteSpace(dbConexion.TipoImpuesto) ? TipoImpuesto : dbConexion.TipoImpuesto;
        // Formatted with at most two decimals and the current culture's separator: 8 becomes "8"
        // and 19.5 becomes "19.5". A null keeps the previous string. PorcentajePropina below
        // follows the same rule.
        PorcentajeImpuesto = dbConexion.ValorImpuesto?.ToString("0.##") ?? PorcentajeImpuesto;
        NombreRecargo = string.IsNullOrWhiteSpace(dbConexion.pNombreRecargo) ? NombreRecargo : dbConexion.pNombreRecargo;
        PorcentajePropina = dbConexion.PorcentajePropina?.ToString("0.##") ?? PorcentajePropina;
    }
}
