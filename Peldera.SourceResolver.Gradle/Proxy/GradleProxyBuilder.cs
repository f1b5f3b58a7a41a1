/*
 * Turns configured proxies into JVM system-property arguments for a Gradle command line. An HTTPS
 * proxy is preferred over an HTTP one, and either is written as -Dhttps.* properties. Credentials
 * are added only when both user and password are set, and with no HTTPS or HTTP entry the result
 * is an empty string.
 */
using System.Collections.Generic;
using Peldera.SourceResolver.PackageManagersDomain.Services;
using Peldera.SourceResolver.Infrastructure.HttpRequests;

namespace Peldera.SourceResolver.Gradle.Proxy
{
    public sealed class GradleProxyBuilder : IGradleProxyBuilder, IProxyBuilder<string>
    {
        private const string ProxyArgsNoAuth = "-Dhttps.proxyHost={0} -Dhttps.proxyPort={1}";
        private const string ProxyArgsAuth = "-Dhttps.proxyHost={0} -Dhttps.proxyPort={1} -Dhttps.proxyUser={2} -Dhttps.proxyPassword={3}";

        /// <summary>
        /// Never returns null, so callers can interpolate the result straight into a command.
        /// </summary>
        public string GetProxy(IDictionary<ProxyType, Peldera.SourceResolver.Infrastructure.HttpRequests.Proxy> proxies)
        {
            var proxyData = GetDefaultProxy(proxies);
            if (proxyData == null)
            {
                return string.Empty;
            }

            var proxyArgs = BuildProxyArgs(proxyData);
            if (!string.IsNullOrEmpty(proxyArgs))
            {
                return proxyArgs;
            }

            return string.Empty;
        }

        private Peldera.SourceResolver.Infrastructure.HttpRequests.Proxy GetDefaultProxy(IDictionary<ProxyType, Peldera.SourceResolver.Infrastructure.HttpRequests.Proxy> scanArgumentsProxies)
        {
            // Entries of any other proxy type are ignored.
            if (scanArgumentsProxies.ContainsKey(ProxyType.Https))
            {
                return scanArgumentsProxies[ProxyType.Https];
            }
            if (scanArgumentsProxies.ContainsKey(ProxyType.Http))
            {
                return scanArgumentsProxies[ProxyType.Http];
            }

            return null;
        }

        private string BuildProxyArgs(Peldera.SourceResolver.Infrastructure.HttpRequests.Proxy proxyData)
        {
            if (string.IsNullOrEmpty(proxyData.User) || string.IsNullOrEmpty(proxyData.Password))
            {
                // Example: Host proxy, Port 8080 and no password give -Dhttps.proxyHost=proxy
                // -Dhttps.proxyPort=8080.
                return string.Format(ProxyArgsNoAuth, proxyData.Host, proxyData.Port);
            }

            return string.Format(ProxyArgsAuth, proxyData.Host, proxyData.Port, proxyData.User, proxyData.Password);
        }
    }
}
