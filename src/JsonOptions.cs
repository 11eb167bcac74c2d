/*
 * Serializer options shared by every API call: case-insensitive names plus
 * StringOrNumberJsonConverter.
 */
using System.Text.Json;

namespace Server_Printer;

internal static class JsonOptions
{
    public static readonly JsonSerializerOptions Default = new()
    {
        PropertyNameCaseInsensitive = true,
        Converters = { new StringOrNumberJsonConverter() }
    };
}
