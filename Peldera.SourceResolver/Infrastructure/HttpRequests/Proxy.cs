/*
 * A proxy's host, port and credentials, stored per scheme in scan arguments.
 */
namespace Peldera.SourceResolver.Infrastructure.HttpRequests;

public sealed class Proxy
{
    public string Host { get; set; }
    public int Port { get; set; }
    public string User { get; set; }
    public string Password { get; set; }
}
