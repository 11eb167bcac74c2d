/*
 * Unit tests of ticket formatting and of error classification that run without the API.
 */
namespace Server_Printer.Tests;

public class FormateadoresTests
{
    [Theory]
    [InlineData(0.1, "PROPINA 10%")]
    [InlineData(15, "PROPINA 15%")]
    [InlineData(0, "NO APLICA")]
    public void Propina_EtiquetaConPorcentajeNormalizado(double porcentaje, string etiqueta)
    {
        // Both 0.1 and 15 are expected to print as whole percentages, 10% and 15%. A 0 prints NO
        // APLICA.
        var venta = new VTablaVentas { por_propina = (decimal)porcentaje };
        Assert.Contains(etiqueta, TicketFormatter.BuildFactura("", "", venta, "", Array.Empty<VDetalleCaja>()));
    }

    [Fact]
    public void Cliente_OmiteLineasVaciasOConGuiones_YTomaElPrimerDatoUtil()
    {
        // Dash-only and blank values count as missing. The NIT line takes documentoCliente because
        // nitCliente is dashes, and the phone line takes the mobile number because telefono is
        // blank.
        var venta = new VTablaVentas { nombreCliente = "--", nitCliente = " -- ", documentoCliente = "900123", telefono = "  ", celularCliente = "3001234567" };
        var ticket = TicketFormatter.BuildFactura("", "", venta, "", Array.Empty<VDetalleCaja>());
        Assert.DoesNotContain("Cliente:", ticket);
        Assert.Contains("NIT: 900123", ticket);
        Assert.Contains("Telefono: 3001234567", ticket);
        Assert.DoesNotContain("Correo", ticket);
    }

    /// <summary>
    /// The status code in an HTTP error message chooses the key: 404 maps to network, 401 to auth
    /// and 500 to server. An exception with no known mapping gets its type name as the key.
    /// </summary>
    public static TheoryData<Exception, string> Errores => new()
    {
        { new TaskCanceledException(), "api-timeout" },
        { new HttpRequestException("No se pudo consultar Empresa en el API (404)."), "api-network" },
        { new HttpRequestException("No se pudo consultar Empresa en el API (401)."), "api-auth" },
        { new HttpRequestException("No se pudo consultar Empresa en el API (500)."), "api-server" },
        { new InvalidOperationException("La respuesta del API no trae la venta 5."), "api-response" },
        { new ArgumentException("Otro error."), nameof(ArgumentException) },
    };

    [Theory]
    [MemberData(nameof(Errores))]
    public void ErrorParaElUsuario_ClasificaCadaTipo(Exception error, string clave)
    {
        var settings = new PrinterSettingsModel { DbBase = "DemoDB" };
        var presentacion = UserFacingErrorFormatter.Build(error, settings);
        Assert.Equal(clave, presentacion.NotificationKey);
        // The balloon text always ends with the database name.
        Assert.EndsWith(" Base: DemoDB.", presentacion.BalloonText);
    }
}
