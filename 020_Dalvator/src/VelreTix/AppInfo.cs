/*
 * Reads the informational version attribute of the running assembly once, at construction, and
 * exposes it as a parsed Version.
 */
using System;
using System.Linq;
using System.Reflection;

namespace VelreTix;

public class AppInfo
{
    public Version Version { get; }

    public AppInfo()
    {
        var informationalVersion = Assembly.GetExecutingAssembly()
            .GetCustomAttributes<AssemblyInformationalVersionAttribute>()
            .Select(x => x.InformationalVersion)
            .FirstOrDefault();

        // Throws when the attribute is missing or its text is not a plain numeric version.
        Version = Version.Parse(informationalVersion);
    }
}
