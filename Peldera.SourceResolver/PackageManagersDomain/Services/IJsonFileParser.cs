/*
 * Turns JSON text into a model; JsonFileParser returns the type's default for empty text.
 */
namespace Peldera.SourceResolver.PackageManagersDomain.Services;

public interface IJsonFileParser
{
    T ParseString<T>(string json);
}
