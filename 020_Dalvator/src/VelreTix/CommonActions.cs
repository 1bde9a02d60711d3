/*
 * Static delegate hooks for shared UI actions: two have built-in defaults that open the support
 * page or show a file in its folder, while the nullable ones start as null.
 */
using System;

namespace VelreTix
{
    public class CommonActions
    {
        public static Action OpenSupportPage = () =>
        {
            SystemBrowser.OpenLink(Properties.Resources.CustomerSupportLink);
        };

        public static Action<string> OpenDiskFileInFolder = (path) =>
        {
            var fi = new FileExplorerItem(path);
            fi.OpenSelected();
        };

        public static Action<string>? OpenLink = null;
        public static Action<bool, string, Action?>? NotifyUser = null;
        //isPro
        public static Action<bool>? OnUpdateUIWithProSubscription = null;
        public static Action? OpenBuyProTab = null;
    }
}
