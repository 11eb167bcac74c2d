/*
 * Turns an exception from print processing into a notification key, a short balloon message and a
 * longer log message, and adds the configured database name and API URL to them. Build tests the
 * exception against categories in a fixed order (timeout, auth, server error, network, unexpected
 * response), and the first match picks the text, so an exception that fits several categories is
 * reported under the earliest one. The checks look at exception types and at text in the outer and
 * innermost messages. BuildStartupMessage reuses Build and puts a prefix before its balloon text.
 */
namespace Server_Printer;

internal static class UserFacingErrorFormatter
{
    public static ErrorPresentation Build(Exception ex, PrinterSettingsModel settings, bool automaticRetry = false)
    {
        // The innermost exception's message goes only into the log text, never into the balloon.
        var technicalMessage = ex.GetBaseException().Message.Trim();
        // A null settings object or a blank value falls back to placeholder text instead of
        // failing.
        var baseName = string.IsNullOrWhiteSpace(settings?.DbBase) ? "sin base configurada" : settings.DbBase.Trim();
        var apiUrl = string.IsNullOrWhiteSpace(settings?.UrlApi) ? "sin URL API configurada" : settings.UrlApi.Trim();

        string notificationKey;
        string userMessage;

        // Order matters: a message such as "connection timed out" matches both the timeout and the
        // network checks, and it is reported as a timeout.
        if (IsTimeout(ex))
        {
            notificationKey = "api-timeout";
            // automaticRetry changes the wording only for timeouts and network errors, telling the
            // user the system keeps retrying instead of asking them to check the setup.
            userMessage = automaticRetry
                ? "No se obtuvo respuesta del servidor a tiempo. El sistema seguira intentando automaticamente."
                : "No se obtuvo respuesta del servidor a tiempo. Revise internet y la configuracion del API.";
        }
        else if (IsUnauthorizedOrForbidden(ex))
        {
            notificationKey = "api-auth";
            userMessage = "El servidor rechazo la solicitud de Server Printer. Revise la configuracion y reporte el caso a soporte.";
        }
        else if (IsServerError(ex))
        {
            notificationKey = "api-server";
            userMessage = "El servidor devolvio un error al procesar la solicitud. Si continua ocurriendo, reporte el caso a soporte.";
        }
        else if (IsHostOrNetworkError(ex))
        {
            notificationKey = "api-network";
            userMessage = automaticRetry
                ? "No fue posible conectarse con el servidor de VALMERIX. El sistema seguira intentando automaticamente."
                : "No fue posible conectarse con el servidor de VALMERIX. Revise internet, red local o la URL del API.";
        }
        else if (IsUnexpectedResponse(ex))
        {
            notificationKey = "api-response";
            userMessage = "El servidor respondio con informacion no valida o incompleta. Reporte el caso a soporte.";
        }
        else
        {
            // An uncategorized error uses its exception type name as the key, so a
            // NullReferenceException gives the key "NullReferenceException".
            notificationKey = ex.GetType().Name;
            userMessage = "Se presento un error al procesar impresiones. Si vuelve a ocurrir, reporte el caso a soporte.";
        }

        // The balloon leaves out the API URL and the technical detail; both go only into the log
        // text.
        var balloonText = userMessage + " Base: " + baseName + ".";
        var logText = userMessage + " Base: " + baseName + ". API: " + apiUrl + ". Detalle tecnico: " + technicalMessage;
        return new ErrorPresentation(notificationKey, balloonText, logText);
    }

    public static string BuildStartupMessage(Exception ex, PrinterSettingsModel settings, string prefix)
    {
        // Startup messages never use the retry wording.
        var presentation = Build(ex, settings, automaticRetry: false);
        return prefix + " " + presentation.BalloonText;
    }

    private static bool IsTimeout(Exception ex)
    {
        var baseEx = ex.GetBaseException();
        // Both the outer and the innermost messages are searched, so wrapped exceptions still
        // match.
        var message = ex.Message + " " + baseEx.Message;
        // Any canceled operation counts as a timeout here, whatever caused the cancellation.
        return ex is TaskCanceledException
            || ex is OperationCanceledException
            || baseEx is TimeoutException
            || message.Contains("timeout", StringComparison.OrdinalIgnoreCase)
            || message.Contains("timed out", StringComparison.OrdinalIgnoreCase)
            || message.Contains("tiempo esperado", StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsHostOrNetworkError(Exception ex)
    {
        var baseEx = ex.GetBaseException();
        var message = ex.Message + " " + baseEx.Message;
        // Any HttpRequestException that reaches this check is a network error, but one whose
        // message contains a 401, 403 or 5xx status in parentheses was already classified by an
        // earlier check.
        return ex is HttpRequestException
            || baseEx is HttpRequestException
            || message.Contains("conexion", StringComparison.OrdinalIgnoreCase)
            || message.Contains("conexión", StringComparison.OrdinalIgnoreCase)
            || message.Contains("unable to connect", StringComparison.OrdinalIgnoreCase)
            || message.Contains("connection", StringComparison.OrdinalIgnoreCase)
            || message.Contains("host", StringComparison.OrdinalIgnoreCase)
            || message.Contains("network", StringComparison.OrdinalIgnoreCase)
            || message.Contains("socket", StringComparison.OrdinalIgnoreCase)
            || message.Contains("dns", StringComparison.OrdinalIgnoreCase)
            || message.Contains("No such host", StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsUnauthorizedOrForbidden(Exception ex)
    {
        var message = ex.Message + " " + ex.GetBaseException().Message;
        // Status codes are matched as text in parentheses, such as "(401)", not read from a status
        // property.
        return message.Contains("(401)", StringComparison.OrdinalIgnoreCase)
            || message.Contains("(403)", StringComparison.OrdinalIgnoreCase)
            || message.Contains("unauthorized", StringComparison.OrdinalIgnoreCase)
            || message.Contains("forbidden", StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsServerError(Exception ex)
    {
        var message = ex.Message + " " + ex.GetBaseException().Message;
        return message.Contains("(500)", StringComparison.OrdinalIgnoreCase)
            || message.Contains("(502)", StringComparison.OrdinalIgnoreCase)
            || message.Contains("(503)", StringComparison.OrdinalIgnoreCase)
            || message.Contains("(504)", StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsUnexpectedResponse(Exception ex)
    {
        var message = ex.Message + " " + ex.GetBaseException().Message;
        // Both conditions must hold, an outer InvalidOperationException and one of the phrases;
        // the same phrases on another exception type fall through to the generic message.
        return ex is InvalidOperationException
            && (message.Contains("No se pudo interpretar", StringComparison.OrdinalIgnoreCase)
                || message.Contains("respuesta", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Holds the key, balloon text and log text that Build produces.
    /// </summary>
    internal sealed record ErrorPresentation(string NotificationKey, string BalloonText, string LogText);
}
