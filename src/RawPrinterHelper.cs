/*
 * Sends unrendered bytes straight to a Windows print queue through the winspool API, either from a
 * string converted to the ANSI code page or from a buffer the caller supplies. Both senders use
 * the same sequence: open the printer, start a RAW document and page, write once, then end the
 * page and the document. Any failed step throws with the Win32 error code, and the printer handle
 * is closed in a finally block on every path.
 */
using System.Runtime.InteropServices;

namespace Server_Printer;

internal static class RawPrinterHelper
{
    /// <summary>
    /// The field order and ANSI string marshaling mirror the Win32 DOC_INFO_1A structure that
    /// StartDocPrinter expects at level 1.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    private sealed class DocInfoA
    {
        [MarshalAs(UnmanagedType.LPStr)] public string? pDocName;
        [MarshalAs(UnmanagedType.LPStr)] public string? pOutputFile;
        [MarshalAs(UnmanagedType.LPStr)] public string? pDataType;
    }

    /// <summary>
    /// SetLastError on each import keeps the Win32 error code available to
    /// Marshal.GetLastWin32Error in ThrowLastWin32Error.
    /// </summary>
    [DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Ansi)]
    private static extern bool OpenPrinter(string szPrinter, out IntPtr hPrinter, IntPtr pd);

    [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", ExactSpelling = true, SetLastError = true)]
    private static extern bool ClosePrinter(IntPtr hPrinter);

    [DllImport("winspool.Drv", EntryPoint = "StartDocPrinterA", ExactSpelling = true, SetLastError = true, CharSet = CharSet.Ansi)]
    private static extern bool StartDocPrinter(IntPtr hPrinter, int level, [In] DocInfoA di);

    [DllImport("winspool.Drv", EntryPoint = "EndDocPrinter", ExactSpelling = true, SetLastError = true)]
    private static extern bool EndDocPrinter(IntPtr hPrinter);

    [DllImport("winspool.Drv", EntryPoint = "StartPagePrinter", ExactSpelling = true, SetLastError = true)]
    private static extern bool StartPagePrinter(IntPtr hPrinter);

    [DllImport("winspool.Drv", EntryPoint = "EndPagePrinter", ExactSpelling = true, SetLastError = true)]
    private static extern bool EndPagePrinter(IntPtr hPrinter);

    [DllImport("winspool.Drv", EntryPoint = "WritePrinter", ExactSpelling = true, SetLastError = true)]
    private static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, int dwCount, out int dwWritten);

    public static void SendStringToPrinter(string printerName, string documentName, string content)
    {
        if (string.IsNullOrWhiteSpace(printerName))
        {
            throw new InvalidOperationException("Debe indicar una impresora.");
        }

        // Only this string overload rejects empty content; SendBytesToPrinter passes whatever
        // count it is given.
        if (string.IsNullOrEmpty(content))
        {
            throw new InvalidOperationException("El contenido a imprimir no puede estar vacio.");
        }

        var pBytes = IntPtr.Zero;
        var hPrinter = IntPtr.Zero;

        try
        {
            // The copy is null-terminated, but byteCount counts the characters of content, so the
            // terminating null is left out of what WritePrinter sends.
            pBytes = Marshal.StringToCoTaskMemAnsi(content);
            var byteCount = content.Length;

            // Normalize puts the name into Unicode form C before the spooler looks it up.
            if (!OpenPrinter(printerName.Normalize(), out hPrinter, IntPtr.Zero))
            {
                ThrowLastWin32Error($"No se pudo abrir la impresora '{printerName}'.");
            }

            // The RAW data type makes the spooler pass the bytes to the printer without driver
            // rendering, which control sequences such as the cash-drawer command depend on.
            var di = new DocInfoA
            {
                pDocName = documentName,
                pDataType = "RAW"
            };

            if (!StartDocPrinter(hPrinter, 1, di))
            {
                ThrowLastWin32Error("No se pudo iniciar el documento de impresion.");
            }

            if (!StartPagePrinter(hPrinter))
            {
                ThrowLastWin32Error("No se pudo iniciar la pagina de impresion.");
            }

            if (!WritePrinter(hPrinter, pBytes, byteCount, out _))
            {
                ThrowLastWin32Error("No se pudo enviar el contenido a la impresora.");
            }

            // These return values are ignored, so only the earlier steps can raise an error.
            EndPagePrinter(hPrinter);
            EndDocPrinter(hPrinter);
        }
        finally
        {
            if (hPrinter != IntPtr.Zero)
            {
                ClosePrinter(hPrinter);
            }

            if (pBytes != IntPtr.Zero)
            {
                // Memory from StringToCoTaskMemAnsi must be freed with FreeCoTaskMem. It is
                // released here even when a step throws.
                Marshal.FreeCoTaskMem(pBytes);
            }
        }
    }

    private static void ThrowLastWin32Error(string message)
    {
        // This has to be read right after the failing call, before any other interop call can
        // overwrite the thread's last error.
        var win32Error = Marshal.GetLastWin32Error();
        throw new InvalidOperationException($"{message} Codigo Win32: {win32Error}.");
    }

    /// <summary>
    /// The caller owns pBytes and must free it; only the printer handle is released here. The
    /// document name is always "Server_Printer".
    /// </summary>
    public static void SendBytesToPrinter(string printerName, IntPtr pBytes, int byteCount)
    {
        if (string.IsNullOrWhiteSpace(printerName))
        {
            throw new InvalidOperationException("Debe indicar una impresora.");
        }

        var hPrinter = IntPtr.Zero;
        try
        {
            if (!OpenPrinter(printerName.Normalize(), out hPrinter, IntPtr.Zero))
            {
                ThrowLastWin32Error($"No se pudo abrir la impresora '{printerName}'.");
            }

            var di = new DocInfoA
            {
                pDocName = "Server_Printer",
                pDataType = "RAW"
            };

            if (!StartDocPrinter(hPrinter, 1, di))
            {
                ThrowLastWin32Error("No se pudo iniciar el documento de impresion.");
            }

            if (!StartPagePrinter(hPrinter))
            {
                ThrowLastWin32Error("No se pudo iniciar la pagina de impresion.");
            }

            if (!WritePrinter(hPrinter, pBytes, byteCount, out _))
            {
                ThrowLastWin32Error("No se pudo enviar el contenido a la impresora.");
            }

            EndPagePrinter(hPrinter);
            EndDocPrinter(hPrinter);
        }
        finally
        {
            if (hPrinter != IntPtr.Zero)
            {
                ClosePrinter(hPrinter);
            }
        }
    }
}
