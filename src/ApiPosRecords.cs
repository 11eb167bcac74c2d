/*
 * Data classes that System.Text.Json fills from ApiPosClient.GetAsync. Property names are matched
 * to the API's fields case-insensitively, so their casing and spelling decide which fields get
 * filled.
 */
namespace Server_Printer;

// Filas de las tablas y vistas del ApiPOS, con los nombres de campo que devuelve el API.

internal sealed class DbConexionRecord
{
    /// <summary>
    /// PatchAsync serializes this whole object, id included. Renaming any property here changes the
    /// field name sent back to the API.
    /// </summary>
    public int id { get; set; }
    public string? Servidor { get; set; }
    public string? URL_api { get; set; }
    public string? RutaComanda { get; set; }
    /// <summary>
    /// A non-nullable bool or int is left false or 0 when its field is absent. A JSON null for it
    /// makes deserialization fail, and GetAsync reports that as InvalidOperationException. The
    /// nullable properties accept null.
    /// </summary>
    public bool ServidorImpresora { get; set; }
    public bool CuentaSinImpusto { get; set; }
    public string? NombreMenuVendedor { get; set; }
    public bool? meserosCompartidos { get; set; }
    public bool MostrarLogoPOS { get; set; }
    public string? TipoImpresora { get; set; }
    public int? IdTipoImpuesto { get; set; }
    public string? TipoImpuesto { get; set; }
    public decimal? ValorImpuesto { get; set; }
    public string? pNombreRecargo { get; set; }
    public decimal? PorcentajePropina { get; set; }
}

internal sealed class EmpresaRecord
{
    public string? nombre { get; set; }
    public string? encabezado { get; set; }
}

internal sealed class PuntoImpresionRecord
{
    public int id { get; set; }
    public string? nombre { get; set; }
    public string? impresora { get; set; }
}

// Solicitud pendiente de VImprecionCuentaAdd o VImprecionFacturaAdd.
internal sealed class SolicitudImpresionRecord
{
    public int id { get; set; }
    public int idVenta { get; set; }
    public string? impresora { get; set; }
}

internal sealed class VImprecionComandaAdd
{
    public int id { get; set; }
    public string? nombreMesa { get; set; }
    public string? nombreMesero { get; set; }
}

internal sealed class VDetalleComandas
{
    public int id { get; set; }
    public int idVenta { get; set; }
    public string? nombreProducto { get; set; }
    /// <summary>
    /// This one is non-nullable, unlike VDetalleCaja.unidad, so a null here fails the whole read.
    /// </summary>
    public decimal unidad { get; set; }
    public string? nota { get; set; }
    public string? nombreCuenta { get; set; }
    public string? nombrePunto { get; set; }
    public bool impreso { get; set; }
}

internal sealed class VTablaVentas
{
    public int id { get; set; }
    public string? prefijo { get; set; }
    public string? numeroVenta { get; set; }
    /// <summary>
    /// This stays DateTime.MinValue if the response omits the field.
    /// </summary>
    public DateTime fechaVenta { get; set; }
    public string? nombreVendedor { get; set; }
    public string? nombreCliente { get; set; }
    /// <summary>
    /// Client identification, address, email and phone each appear under several alternative names.
    /// A property is filled only when the response carries that exact field, and the rest stay
    /// null.
    /// </summary>
    public string? nitCliente { get; set; }
    public string? documentoCliente { get; set; }
    public string? identificacionCliente { get; set; }
    public string? direccionCliente { get; set; }
    public string? direccion { get; set; }
    public string? correoCliente { get; set; }
    public string? emailCliente { get; set; }
    public string? correo { get; set; }
    public string? telefonoCliente { get; set; }
    public string? telefono { get; set; }
    public string? celularCliente { get; set; }
    public decimal subtotalVenta { get; set; }
    public decimal ivaVenta { get; set; }
    public decimal propina { get; set; }
    public decimal? por_propina { get; set; }
    public decimal descuentoVenta { get; set; }
    public decimal total_A_Pagar { get; set; }
    public string? formaDePago { get; set; }
}

internal sealed class CuentasVendedor
{
    public int idVenta { get; set; }
    public string? nombreMesa { get; set; }
}

internal sealed class VDetalleCaja
{
    public int idVenta { get; set; }
    public string? nombreProducto { get; set; }
    public decimal? unidad { get; set; }
    public decimal? totalDetalle { get; set; }
    public string? adiciones { get; set; }
    public string? observacion { get; set; }
}
