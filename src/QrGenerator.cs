/*
 * Turns text into a QR code with quartile error correction, renders it as a PNG bitmap and returns
 * the PNG bytes as Base64.
 */
using QRCoder;

namespace Server_Printer;

internal static class QrGenerator
{
    public static string GenerateBase64(string content)
    {
        using var generator = new QRCodeGenerator();
        using var qrData = generator.CreateQrCode(content, QRCodeGenerator.ECCLevel.Q);
        using var qrCode = new QRCode(qrData);
        // Renders 20 pixels per QR module.
        using var bitmap = qrCode.GetGraphic(20);
        using var stream = new MemoryStream();
        bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
        return Convert.ToBase64String(stream.ToArray());
    }
}
