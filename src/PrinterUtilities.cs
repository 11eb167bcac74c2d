/*
 * Small helpers for printer lookup, raw cash-drawer output and fixed-width ticket text. Printer
 * names are checked against the installed printers, the drawer command goes out through
 * RawPrinterHelper, and Fit, Wrap and Divider shape lines to a column width.
 */
using System.Drawing.Printing;

namespace Server_Printer;

internal static class PrinterUtilities
{
    public static bool PrinterExists(string printerName)
    {
        // Names are compared case-insensitively, so "EPSON" matches an installed "Epson".
        return PrinterSettings.InstalledPrinters.Cast<string>()
            .Any(printer => printer.Equals(printerName, StringComparison.OrdinalIgnoreCase));
    }

    public static string? GetDefaultPrinter()
    {
        // A fresh PrinterSettings starts on the system default printer; a blank name is turned
        // into null.
        var printerName = new PrinterSettings().PrinterName;
        return string.IsNullOrWhiteSpace(printerName) ? null : printerName;
    }

    public static void OpenCashDrawer(string printerName, int codigo)
    {
        var command = codigo == 1
            ? "\x1B" + "p" + "\0" + "\x0F" + "\x96"
            : "\x1B" + "p" + "\0" + "\x0F" + "\x96";

        RawPrinterHelper.SendStringToPrinter(printerName, "CashDrawer", command);
    }

    public static string Divider(int width, char ch = '-') => new(ch, width);

    public static string Fit(string? text, int width)
    {
        if (text is null)
        {
            text = string.Empty;
        }

        // Truncates rather than pads: Fit("Hamburguesa", 5) gives "Hambu", and null gives an empty
        // string.
        return text.Length <= width ? text : text[..width];
    }

    public static IEnumerable<string> Wrap(string? text, int width)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            yield break;
        }

        var remaining = text.Trim();
        while (remaining.Length > width)
        {
            // Breaks at the last space at or before index width. For "uno dos tres" at width 7
            // that is the space at index 7, which yields "uno dos" and then "tres". When no space
            // is found past index 0, the text is cut hard at width, so "abcdefghij" at width 4
            // gives "abcd", "efgh", "ij".
            var split = remaining.LastIndexOf(' ', Math.Min(width, remaining.Length - 1));
            if (split <= 0)
            {
                split = width;
            }

            yield return remaining[..split].TrimEnd();
            remaining = remaining[split..].TrimStart();
        }

        if (remaining.Length > 0)
        {
            yield return remaining;
        }
    }
}
