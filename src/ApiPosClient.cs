/*
 * Wraps HTTP calls to the ApiPOS. Every request URL is built from the configured base URL, a
 * resource path and the db query parameter. Each instance sends its requests through one
 * HttpClient with a 20-second timeout and turns any non-success status into HttpRequestException.
 * GetAsync reads a JSON array into a list. GetDbConexionAsync keeps only the first row, and
 * PatchAsync and DeleteAsync address one row as tabla/id. Settings are read on each call, not
 * cached.
 */
using System.Text;
using System.Text.Json;

namespace Server_Printer;

// Cliente del ApiPOS: cada llamada lleva ?db={DbBase} de la configuracion actual.
internal sealed class ApiPosClient
{
    private readonly PrinterSettingsModel _settings;
    private readonly HttpClient _httpClient = new()
    {
        Timeout = TimeSpan.FromSeconds(20)
    };

    public ApiPosClient(PrinterSettingsModel settings)
    {
        _settings = settings;
    }

    /// <summary>
    /// Filters become query pairs after db, in the order given. For example, ("idVenta", 5) adds
    /// &amp;idVenta=5.
    /// </summary>
    public async Task<List<T>> GetAsync<T>(string tabla, params (string Campo, object Valor)[] filtros)
    {
        var url = BuildUrl(tabla, filtros);
        using var response = await _httpClient.GetAsync(url);
        EnsureSuccess(response, tabla);
        var body = await response.Content.ReadAsStringAsync();

        try
        {
            // A literal JSON null fails here, but an empty array [] comes back as an empty list.
            // Malformed JSON is rewrapped below, so callers only see InvalidOperationException for
            // body problems.
            return JsonSerializer.Deserialize<List<T>>(body, JsonOptions.Default)
                ?? throw new InvalidOperationException("El API devolvio una respuesta vacia.");
        }
        catch (JsonException ex)
        {
            throw new InvalidOperationException($"No se pudo interpretar la respuesta del API: {ex.Message}", ex);
        }
    }

    // La fila DBConexion de la base; sin ella el API no sirve a esta base.
    public async Task<DbConexionRecord> GetDbConexionAsync()
    {
        // Any rows after the first are ignored.
        return (await GetAsync<DbConexionRecord>("DBConexion")).FirstOrDefault()
            ?? throw new InvalidOperationException($"La respuesta del API no trae la configuracion de la base '{_settings.DbBase}'.");
    }

    public async Task PatchAsync(string tabla, int id, object cambios)
    {
        // There is no naming policy, so property names go out exactly as they are declared on the
        // object.
        var json = JsonSerializer.Serialize(cambios, JsonOptions.Default);
        using var request = new HttpRequestMessage(new HttpMethod("PATCH"), BuildUrl($"{tabla}/{id}"))
        {
            Content = new StringContent(json, Encoding.UTF8, "application/json")
        };
        using var response = await _httpClient.SendAsync(request);
        EnsureSuccess(response, tabla);
    }

    public async Task DeleteAsync(string tabla, int id)
    {
        using var response = await _httpClient.DeleteAsync(BuildUrl($"{tabla}/{id}"));
        EnsureSuccess(response, tabla);
    }

    private string BuildUrl(string recurso, params (string Campo, object Valor)[] filtros)
    {
        // TrimEnd avoids a double slash when UrlApi ends in '/'. The recurso value is not escaped,
        // so "DBConexion/7" keeps its slash.
        var url = new StringBuilder($"{_settings.UrlApi.TrimEnd('/')}/{recurso}?db={Uri.EscapeDataString(_settings.DbBase)}");
        foreach (var (campo, valor) in filtros)
        {
            // Invariant culture keeps decimals like 1.5 as "1.5" whatever the machine locale is.
            // Field names are appended without escaping.
            url.Append($"&{campo}={Uri.EscapeDataString(Convert.ToString(valor, System.Globalization.CultureInfo.InvariantCulture))}");
        }

        return url.ToString();
    }

    private static void EnsureSuccess(HttpResponseMessage response, string tabla)
    {
        if (!response.IsSuccessStatusCode)
        {
            // Only the numeric status goes into the message. The response body is never read.
            throw new HttpRequestException($"No se pudo consultar {tabla} en el API ({(int)response.StatusCode}).");
        }
    }
}
