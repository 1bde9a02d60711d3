/*
 * A XAML markup extension that takes a URL string and supplies, as its value, whatever
 * ProductUrl.Resolve returns for that string.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace Dalvator;

[MarkupExtensionReturnType(typeof(string))]
public sealed class ResolvedProductUrlExtension : MarkupExtension
{
    public string Url { get; }

    public ResolvedProductUrlExtension(string url)
    {
        Url = url;
    }

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
        return ProductUrl.Resolve(Url);
    }
}
