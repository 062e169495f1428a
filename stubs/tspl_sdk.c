/*
 * Stand-in of the label printer maker's native SDK library TSPL_SDK, which can't be had here.
 * It exports only the functions that Form1.button1_Click calls, with the signatures that
 * Form1.tspl_dll imports. The printer on USB is stood in by a file: the one that the
 * environment variable TSPL_USB names, to which each command appends its TSPL lines; the
 * environment variable TSPL_STATUS is the status that the stand-in printer reports.
 * The build compiles it with gcc into libTSPL_SDK.so beside TestTSPL.exe.
 */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct
{
    FILE *port;
} tspl_printer;

/* codeType indexes the SDK's symbology list; the stand-in knows the ones its caller uses. */
static const char *const bar_code_names[] = { [0] = "128", [8] = "EAN14", [9] = "EAN13", [17] = "UPCA", [20] = "UPCE" };

/* Writes one command line, ended by CR LF, to the open port. */
static int command(tspl_printer *printer, const char *format, ...)
{
    va_list args;
    if (printer == NULL || printer->port == NULL)
        return -1;
    va_start(args, format);
    vfprintf(printer->port, format, args);
    va_end(args);
    fputs("\r\n", printer->port);
    return 0;
}

void *PrinterCreatorS(const char *model)
{
    return strcmp(model, "R42") == 0 ? calloc(1, sizeof(tspl_printer)) : NULL;
}

int PortOpen(tspl_printer *printer, const char *portSetting)
{
    const char *path = getenv("TSPL_USB");
    if (strcmp(portSetting, "USB") != 0 || path == NULL || *path == '\0')
        return -1;
    printer->port = fopen(path, "ab");
    return printer->port == NULL ? -1 : 0;
}

int PortClose(tspl_printer *printer)
{
    int result = printer->port == NULL ? -1 : fclose(printer->port);
    printer->port = NULL;
    return result;
}

int PrinterDestroy(tspl_printer *printer)
{
    free(printer);
    return 0;
}

int TSPL_GetPrinterStatus(tspl_printer *printer, int *status)
{
    const char *value = getenv("TSPL_STATUS");
    *status = value == NULL ? 0 : (int)strtol(value, NULL, 0);
    return 0;
}

int TSPL_ClearBuffer(tspl_printer *printer)
{
    return command(printer, "CLS");
}

int TSPL_Setup(tspl_printer *printer, int labelWidth, int labelHeight, int speed, int density, int type, int gap, int offset)
{
    if (command(printer, "SIZE %d mm,%d mm", labelWidth, labelHeight) != 0)
        return -1;
    command(printer, "SPEED %d", speed);
    command(printer, "DENSITY %d", density);
    return command(printer, type == 1 ? "GAP %d mm,%d mm" : "BLINE %d mm,%d mm", gap, offset);
}

int TSPL_BarCode(tspl_printer *printer, int xPos, int yPos, int codeType, int height, int readable, int rotation, int narrow, int wide, const char *data)
{
    int count = sizeof bar_code_names / sizeof bar_code_names[0];
    if (codeType < 0 || codeType >= count || bar_code_names[codeType] == NULL)
        return -1;
    return command(printer, "BARCODE %d,%d,\"%s\",%d,%d,%d,%d,%d,\"%s\"", xPos, yPos, bar_code_names[codeType], height, readable, rotation, narrow, wide, data);
}

int TSPL_QrCode(tspl_printer *printer, int xPos, int yPos, int eccLevel, int width, int mode, int rotation, int model, int mask, const char *data)
{
    if (eccLevel < 0 || eccLevel > 3)
        return -1;
    return command(printer, "QRCODE %d,%d,%c,%d,%c,%d,M%d,S%d,\"%s\"", xPos, yPos, "LMQH"[eccLevel], width, mode == 0 ? 'A' : 'M', rotation, model == 0 ? 1 : 2, mask, data);
}

int TSPL_Text(tspl_printer *printer, int xPos, int yPos, int font, int rotation, int xMultiplication, int yMultiplication, const char *data)
{
    char name[4];
    if (font < 1 || font > 9)
        return -1;
    snprintf(name, sizeof name, "%d", font);
    return command(printer, "TEXT %d,%d,\"%s\",%d,%d,%d,\"%s\"", xPos, yPos, font == 9 ? "TSS24.BF2" : name, rotation, xMultiplication, yMultiplication, data);
}

static unsigned int little_endian(const unsigned char *bytes, int count)
{
    unsigned int value = 0;
    while (count-- > 0)
        value = value << 8 | bytes[count];
    return value;
}

/* fileName is an uncompressed 1-bit BMP whose palette index 0 is black, so a 0 bit is a dot
   printed, as BITMAP takes it. BMP rows are 4-byte aligned and bottom up unless the height is
   negative. */
int TSPL_BitMap(tspl_printer *printer, int xPos, int yPos, int mode, const char *fileName)
{
    unsigned char header[54], *pixels;
    FILE *file = fopen(fileName, "rb");
    int width, height, widthBytes, stride, row, result = -1;
    if (file == NULL)
        return -1;
    if (fread(header, 1, sizeof header, file) == sizeof header && header[0] == 'B' && header[1] == 'M'
        && little_endian(header + 28, 2) == 1 && little_endian(header + 30, 4) == 0)
    {
        width = (int)little_endian(header + 18, 4);
        height = (int)little_endian(header + 22, 4);
        widthBytes = (width + 7) / 8;
        stride = (width + 31) / 32 * 4;
        pixels = malloc((size_t)stride * abs(height));
        if (pixels != NULL && printer->port != NULL && fseek(file, (long)little_endian(header + 10, 4), SEEK_SET) == 0
            && fread(pixels, (size_t)stride, abs(height), file) == (size_t)abs(height))
        {
            fprintf(printer->port, "BITMAP %d,%d,%d,%d,%d,", xPos, yPos, widthBytes, abs(height), mode);
            for (row = 0; row < abs(height); row++)
                fwrite(pixels + (size_t)stride * (height > 0 ? height - 1 - row : row), 1, widthBytes, printer->port);
            fputs("\r\n", printer->port);
            result = 0;
        }
        free(pixels);
    }
    fclose(file);
    return result;
}

int TSPL_Print(tspl_printer *printer, int num, int copies)
{
    return command(printer, "PRINT %d,%d", num, copies);
}
