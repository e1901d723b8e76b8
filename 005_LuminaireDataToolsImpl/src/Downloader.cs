using System;
using System.Net.Http;
using LuminaireDataTools.Abstracts;

namespace LuminaireDataTools.Impl
{
    /// <summary>
    /// Downloads a file's bytes by HTTP GET.
    /// </summary>
    public sealed class Downloader : IDownloader
    {
        private static readonly HttpClient HttpClient = new HttpClient();

        private static IDownloader _defaultInstance;

        public static IDownloader DefaultInstance => _defaultInstance ?? (_defaultInstance = new Downloader());

        /// <summary>
        /// Throws HttpRequestException for a failed status.
        /// </summary>
        public byte[] Download(Uri uri)
        {
            using (var response = HttpClient.GetAsync(uri).GetAwaiter().GetResult())
            {
                response.EnsureSuccessStatusCode();
                return response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
            }
        }
    }
}
