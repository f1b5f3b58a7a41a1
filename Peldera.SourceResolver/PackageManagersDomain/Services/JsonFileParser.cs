using System.Text.Json;

namespace Peldera.SourceResolver.PackageManagersDomain.Services;

/// <summary>
/// Reads JSON into a model whose property names match the keys in any case; keys the model lacks
/// are skipped. Empty text gives the type's default.
/// </summary>
public sealed class JsonFileParser : IJsonFileParser
{
    private static readonly JsonSerializerOptions Options = new() { PropertyNameCaseInsensitive = true };

    public T ParseString<T>(string json)
    {
        return string.IsNullOrWhiteSpace(json) ? default! : JsonSerializer.Deserialize<T>(json, Options)!;
    }
}
