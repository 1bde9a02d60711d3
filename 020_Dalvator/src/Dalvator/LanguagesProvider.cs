/*
 * Finds the UI languages the app ships with and picks a startup language. The list is built once,
 * at type initialization, from the assembly's neutral resources language plus each subfolder
 * holding this assembly's satellite resources DLL, sorted by capitalized native name. The default
 * is the current UI culture's two-letter code if listed, otherwise English. A Solvivio build skips
 * discovery and uses Russian alone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;

namespace Dalvator;

public class LanguagesProvider
{
    public static IReadOnlyList<string> SupportedLanguages { get; } = DiscoverLanguages();
    
    /// <summary>
    /// Must stay below SupportedLanguages: static initializers run in declaration order, and
    /// GetDefaultLanguage reads that list.
    /// </summary>
    public static string Default { get; } = GetDefaultLanguage();
    
    public string GetDisplayName(string lang)
    {
        var culture = CultureInfo.GetCultureInfo(lang);
        var nativeName = culture.NativeName;
        // Uppercases the first letter by the language's own casing rules, so "русский" becomes
        // "Русский".
        return char.ToUpper(nativeName[0], culture) + nativeName[1..];
    }
    
    [SuppressMessage("Globalization", "CA1303")]
    private static IReadOnlyList<string> DiscoverLanguages()
    {
        if (AppInfoProvider.IsSolvivio)
            return ["ru"];
            
        var assembly = Assembly.GetExecutingAssembly();
        var assemblyName = assembly.GetName().Name;
        var assemblyDir = Path.GetDirectoryName(assembly.Location);

        var langs = new List<string>();
        
        var mainLang = assembly.GetCustomAttribute<NeutralResourcesLanguageAttribute>()?.CultureName;
        if (!string.IsNullOrEmpty(mainLang))
            langs.Add(mainLang);

        foreach (var langDir in Directory.GetDirectories(assemblyDir!))
        {
            var currentLangName = Path.GetFileName(langDir);
            
            if (!File.Exists(Path.Combine(langDir, $"{assemblyName}.resources.dll")))
                continue;

            CultureInfo cultureInfo;
            try
            {
                cultureInfo = CultureInfo.GetCultureInfo(currentLangName);
            }
            catch (CultureNotFoundException)
            {
                continue;
            }

            // Skips the folder matching the neutral language so it isn't listed twice.
            if (cultureInfo.Name != mainLang)
                langs.Add(cultureInfo.Name);
        }
            
        var provider = new LanguagesProvider();
        return langs
            .OrderBy(lang => provider.GetDisplayName(lang), StringComparer.InvariantCulture)
            .ToList()
            .AsReadOnly();
    }
    
    private static string GetDefaultLanguage()
    {
        if (AppInfoProvider.IsSolvivio)
            return "ru";

        var currentLang = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        // Example: a "de" UI culture with no "de" folder resolves to "en".
        if (!SupportedLanguages.Contains(currentLang))
            currentLang = "en";
        return currentLang;
    }
}
