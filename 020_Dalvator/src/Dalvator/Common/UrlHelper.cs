/*
 * Appends a query string to a URL, joining it with "&" when the URL already has a query.
 */
using System;

namespace Dalvator.Common
{
    public static class UrlHelper
    {
        public static string AddQueryString(this string url, string? queryString)
        {
            if (string.IsNullOrEmpty(queryString))
            {
                return url;
            }

            var uriBuilder = new UriBuilder(url);
            var existingQuery = uriBuilder.Query.TrimStart('?');
            var newQuery = queryString.TrimStart('?');

            uriBuilder.Query = string.IsNullOrEmpty(existingQuery) ? newQuery : existingQuery + "&" + newQuery;

            return uriBuilder.Uri.ToString();
        }
    }
}
