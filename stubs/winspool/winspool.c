/* Stand-in for Windows' winspool.Drv (a device API), built into libwinspool.Drv.so.
   Each document that RawPrinterHelper sends is appended to $SERVER_PRINTER_SPOOL/<printer>.prn. */
#include <stdio.h>
#include <stdlib.h>

typedef struct { char path[4096]; FILE *file; } Printer;

int OpenPrinterA(const char *name, void **handle, void *defaults)
{
    const char *spool = getenv("SERVER_PRINTER_SPOOL");
    Printer *printer = calloc(1, sizeof *printer);
    snprintf(printer->path, sizeof printer->path, "%s/%s.prn", spool ? spool : ".", name);
    *handle = printer;
    return 1;
}

int StartDocPrinterA(void *handle, int level, void *docInfo)
{
    Printer *printer = handle;
    printer->file = fopen(printer->path, "ab");
    return printer->file != NULL;
}

int StartPagePrinter(void *handle) { return 1; }

int WritePrinter(void *handle, const void *bytes, int count, int *written)
{
    Printer *printer = handle;
    *written = (int)fwrite(bytes, 1, count, printer->file);
    return *written == count;
}

int EndPagePrinter(void *handle) { return 1; }

int EndDocPrinter(void *handle)
{
    Printer *printer = handle;
    if (printer->file) fclose(printer->file);
    printer->file = NULL;
    return 1;
}

int ClosePrinter(void *handle)
{
    EndDocPrinter(handle);
    free(handle);
    return 1;
}
