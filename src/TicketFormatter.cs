/*
 * Builds plain-text tickets for a 40-column printer: a printer test ticket, a kitchen order
 * (comanda), and sales tickets for an account or a POS invoice. BuildCuenta and BuildFactura both
 * delegate to BuildVenta, which prints the header, the customer block through AppendCliente, the
 * item rows and the totals. Private helpers center titles, pick the first usable customer field
 * and build the tip label, while dividers, fitting and wrapping come from PrinterUtilities. Each
 * builder returns its body with a fixed tail of line breaks and an escape sequence appended after
 * it.
 */
using System.Text;

namespace Server_Printer;

internal static class TicketFormatter
{
    /// <summary>
    /// es-CO drives currency (C0) and number formatting in sales tickets and the test ticket date,
    /// independent of the machine's current culture.
    /// </summary>
    private static readonly System.Globalization.CultureInfo Culture = new("es-CO");
    /// <summary>
    /// Every layout is sized against this column count; item rows and total lines are built to add
    /// up to exactly this width.
    /// </summary>
    private const int TicketWidth = 40;

    public static string BuildPrinterTestTicket(string empresa, string printerName, string databaseName)
    {
        var fecha = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", Culture);
        // A blank or whitespace database name prints as "No configurada"; otherwise the name is
        // trimmed.
        var baseActiva = string.IsNullOrWhiteSpace(databaseName) ? "No configurada" : databaseName.Trim();
        var sb = new StringBuilder();
        sb.AppendLine(Center("PRUEBA DE IMPRESION", TicketWidth));
        sb.AppendLine(Center(empresa, TicketWidth));
        sb.AppendLine(PrinterUtilities.Divider(TicketWidth, '='));
        sb.AppendLine("Hola, cliente VALMERIX.");
        sb.AppendLine("Estamos validando el estado");
        sb.AppendLine("de su impresora seleccionada.");
        sb.AppendLine();
        sb.AppendLine($"Impresora: {printerName}");
        sb.AppendLine($"Base de datos: {baseActiva}");
        sb.AppendLine($"Fecha: {fecha}");
        sb.AppendLine(PrinterUtilities.Divider(TicketWidth, '-'));
        sb.AppendLine("Resultado esperado:");
        sb.AppendLine("Si este comprobante se imprime");
        sb.AppendLine("completo y legible, la");
        sb.AppendLine("impresora esta perfecta.");
        sb.AppendLine();
        sb.AppendLine("Gracias por confiar en");
        sb.AppendLine("VALMERIX PC.");
        sb.AppendLine(PrinterUtilities.Divider(TicketWidth, '='));
        sb.AppendLine();
        sb.AppendLine();
        sb.AppendLine();
        // The trailing line breaks and escape sequence are added outside the StringBuilder; the
        // comanda and sales builders add the same sequence with one more line break.
        return sb.ToString() + "\r\n\x1bm";
    }

    public static string BuildComanda(string empresa, string nombrePunto, VImprecionComandaAdd comanda, IEnumerable<VDetalleComandas> items, string vendedorLabel)
    {
        var sb = new StringBuilder();
        sb.AppendLine(Center("COMANDA - " + nombrePunto, TicketWidth));
        if (!string.IsNullOrWhiteSpace(empresa)) sb.AppendLine(Center(empresa, TicketWidth));
        sb.AppendLine($"Cuenta: {comanda.id}");
        sb.AppendLine($"Mesa: {comanda.nombreMesa}");
        sb.AppendLine($"{vendedorLabel}: {comanda.nombreMesero}");
        sb.AppendLine($"Fecha: {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
        sb.AppendLine(PrinterUtilities.Divider(TicketWidth, '='));

        foreach (var item in items)
        {
            // Quantity uses 0.##, so 2 prints as "2" and 1.5 as "1.5"; unlike sales rows, the
            // product name here is neither fitted nor padded.
            sb.AppendLine($"{item.unidad:0.##}  {item.nombreProducto}");
            if (!string.IsNullOrWhiteSpace(item.nombreCuenta))
                sb.AppendLine($"   Cuenta: {item.nombreCuenta}");
            if (!string.IsNullOrWhiteSpace(item.nota))
                foreach (var line in PrinterUtilities.Wrap("Nota: " + item.nota, TicketWidth - 4))
                    sb.AppendLine($"   {line}");
            sb.AppendLine(PrinterUtilities.Divider(TicketWidth, '-'));
        }

        sb.AppendLine();
        return sb.ToString() + "\r\n\r\n\x1bm";
    }

    /// <summary>
    /// The account ticket takes the mesa name from the optional seller account (no mesa line when
    /// cuenta is null) and lets the caller choose whether the tax line appears.
    /// </summary>
    public static string BuildCuenta(string empresa, string encabezado, VTablaVentas venta, CuentasVendedor? cuenta, string vendedor, IEnumerable<VDetalleCaja> items, bool incluirImpuesto)
        => BuildVenta("CUENTA", empresa, encabezado, venta, cuenta?.nombreMesa, vendedor, items, incluirImpuesto);

    /// <summary>
    /// A POS invoice never shows a mesa and always includes the tax line.
    /// </summary>
    public static string BuildFactura(string empresa, string encabezado, VTablaVentas venta, string vendedor, IEnumerable<VDetalleCaja> items)
        => BuildVenta("FACTURA POS", empresa, encabezado, venta, null, vendedor, items, true);

    private static string BuildVenta(string titulo, string empresa, string encabezado, VTablaVentas venta, string? mesa, string vendedor, IEnumerable<VDetalleCaja> items, bool incluirImpuesto)
    {
        var sb = new StringBuilder();
        sb.AppendLine(Center(titulo, TicketWidth));
        if (!string.IsNullOrWhiteSpace(empresa)) sb.AppendLine(Center(empresa, TicketWidth));
        if (!string.IsNullOrWhiteSpace(encabezado)) sb.AppendLine(Center(encabezado, TicketWidth));
        sb.AppendLine($"Venta: {venta.prefijo}{venta.numeroVenta}");
        sb.AppendLine($"Fecha: {venta.fechaVenta:yyyy-MM-dd HH:mm:ss}");
        if (!string.IsNullOrWhiteSpace(mesa)) sb.AppendLine($"Mesa: {mesa}");
        sb.AppendLine($"Vendedor: {vendedor}");
        AppendCliente(sb, venta);
        sb.AppendLine(PrinterUtilities.Divider(TicketWidth, '='));

        foreach (var item in items)
        {
            // Each item row is 4 + 1 + 22 + 1 + 12 = 40 columns; null totals and quantities print
            // as zero, and quantity 3 becomes "   3".
            var total = (item.totalDetalle ?? 0).ToString("C0", Culture).PadLeft(12);
            var cantidad = (item.unidad ?? 0).ToString("0.##", Culture).PadLeft(4);
            var nombre = PrinterUtilities.Fit(item.nombreProducto, 22).PadRight(22);
            sb.AppendLine($"{cantidad} {nombre} {total}");
            if (!string.IsNullOrWhiteSpace(item.adiciones))
                foreach (var line in PrinterUtilities.Wrap("+ " + item.adiciones, TicketWidth - 4))
                    sb.AppendLine($"   {line}");
            if (!string.IsNullOrWhiteSpace(item.observacion))
                foreach (var line in PrinterUtilities.Wrap("Obs: " + item.observacion, TicketWidth - 4))
                    sb.AppendLine($"   {line}");
        }

        sb.AppendLine(PrinterUtilities.Divider(TicketWidth, '-'));
        // Each total line is a 20-column label plus a 20-column right-aligned amount, which fills
        // the 40-column width.
        sb.AppendLine("SUBTOTAL".PadRight(20) + venta.subtotalVenta.ToString("C0", Culture).PadLeft(20));
        if (incluirImpuesto)
            sb.AppendLine("IMPUESTO".PadRight(20) + venta.ivaVenta.ToString("C0", Culture).PadLeft(20));
        // The tip line is always printed, labeled NO APLICA when no positive percentage is set,
        // and the amount still follows the label.
        sb.AppendLine(GetPropinaLabel(venta).PadRight(20) + venta.propina.ToString("C0", Culture).PadLeft(20));
        // The discount line appears only for a positive discount.
        if (venta.descuentoVenta > 0)
            sb.AppendLine("DESCUENTO".PadRight(20) + venta.descuentoVenta.ToString("C0", Culture).PadLeft(20));
        sb.AppendLine("TOTAL".PadRight(20) + venta.total_A_Pagar.ToString("C0", Culture).PadLeft(20));
        if (!string.IsNullOrWhiteSpace(venta.formaDePago))
            sb.AppendLine($"PAGO: {venta.formaDePago}");
        return sb.ToString() + "\r\n\r\n\x1bm";
    }

    /// <summary>
    /// Pads on the left only: "HOLA" in 40 columns gets (40 - 4) / 2 = 18 spaces and no trailing
    /// spaces. Null becomes an empty string, and text at or over the width comes back unchanged
    /// rather than truncated.
    /// </summary>
    private static string Center(string text, int width)
    {
        text ??= string.Empty;
        if (text.Length >= width) return text;
        var left = (width - text.Length) / 2;
        return new string(' ', left) + text;
    }

    /// <summary>
    /// A customer field prints only when one of its sources yields a usable value; name and NIT
    /// stay on one line, while address, email and phone wrap at the full 40 columns with no indent.
    /// </summary>
    private static void AppendCliente(StringBuilder sb, VTablaVentas venta)
    {
        var nombre = CleanValue(venta.nombreCliente);
        // Alternatives are tried in argument order, so nitCliente wins over documentoCliente when
        // both are set.
        var nit = FirstNotEmpty(venta.nitCliente, venta.documentoCliente, venta.identificacionCliente);
        var direccion = FirstNotEmpty(venta.direccionCliente, venta.direccion);
        var correo = FirstNotEmpty(venta.correoCliente, venta.emailCliente, venta.correo);
        var telefono = FirstNotEmpty(venta.telefonoCliente, venta.telefono, venta.celularCliente);

        if (nombre is not null)
            sb.AppendLine($"Cliente: {nombre}");

        if (nit is not null)
            sb.AppendLine($"NIT: {nit}");

        if (direccion is not null)
            foreach (var line in PrinterUtilities.Wrap("Direccion: " + direccion, TicketWidth))
                sb.AppendLine(line);

        if (correo is not null)
            foreach (var line in PrinterUtilities.Wrap("Correo: " + correo, TicketWidth))
                sb.AppendLine(line);

        if (telefono is not null)
            foreach (var line in PrinterUtilities.Wrap("Telefono: " + telefono, TicketWidth))
                sb.AppendLine(line);
    }

    /// <summary>
    /// Returns the first value that survives CleanValue, or null when none does, including when no
    /// values are passed.
    /// </summary>
    private static string? FirstNotEmpty(params string?[] values)
    {
        foreach (var value in values)
        {
            var cleaned = CleanValue(value);
            if (cleaned is not null)
                return cleaned;
        }

        return null;
    }

    private static string? CleanValue(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
            return null;

        var cleaned = value.Trim();
        // A trimmed "--" counts as empty, the same as null or whitespace, so the field is skipped.
        return cleaned == "--" ? null : cleaned;
    }

    private static string GetPropinaLabel(VTablaVentas venta)
    {
        // A null, zero or negative percentage falls back to NO APLICA.
        if (venta.por_propina.HasValue && venta.por_propina.Value > 0)
        {
            var porcentaje = NormalizePropinaPercentage(venta.por_propina.Value);
            return $"PROPINA {porcentaje:0.##}%";
        }

        return "NO APLICA";
    }

    /// <summary>
    /// Values strictly between 0 and 1 are read as fractions: 0.1 becomes 10 and prints "PROPINA
    /// 10%", while 10 stays 10, and exactly 1 stays 1, which prints "1%".
    /// </summary>
    private static decimal NormalizePropinaPercentage(decimal porcentaje)
    {
        if (porcentaje > 0 && porcentaje < 1)
            return porcentaje * 100;

        return porcentaje;
    }
}
