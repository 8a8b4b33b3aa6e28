/*
 * Calls a remote HTTP service by filling Constants.ServiceUrl templates into GET URLs and reading
 * a JSON string back. Both public calls go through GetApiResult, which catches every failure and
 * returns the type's default, so a failed request gives callers null rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace WeltaRa.Zeta.Data
{
    public class MicroService : IMicroService
    {
        /// <summary>
        /// One client is created per instance and reused for every request it sends.
        /// </summary>
        private readonly HttpClient _client;

        public MicroService()
        {
            _client = new HttpClient();
        }

        public async Task<string> MergeFile(List<string> lsFiles)
        {
            // Paths are joined with semicolons, e.g. [a, b] becomes "a;b", before being placed
            // into the template.
            var uri = new Uri(string.Format(Constants.ServiceUrl.MergeFileUrl, string.Join(";", lsFiles)));
            var results = await GetApiResult<string>(uri).ConfigureAwait(false);
            return results;
        }

        public async Task<string> InsertPurchase(string platform = "", string deviceId = "", string model = "", string version = "", string appName = "", string appVersion = "", string item = "", bool status = false)
        {
            // string.Format writes the bool status into the URL as True or False.
            var uri = new Uri(string.Format(Constants.ServiceUrl.InsertPurchaseUrl, platform, deviceId, model, version, appName, appVersion, item, status));
            var results = await GetApiResult<string>(uri).ConfigureAwait(false);
            return results;
        }

        private async Task<T> GetApiResult<T>(Uri uri)
        {
            var result = default(T);

            try
            {
                var response = await _client.GetAsync(uri).ConfigureAwait(false);

                // A non-success status code skips deserialization and leaves the default result.
                if (response.IsSuccessStatusCode)
                {
                    var resString = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    result = JsonConvert.DeserializeObject<T>(resString);
                }
            }
            catch (Exception ex)
            {
                // ignored
            }

            return result;
        }
    }
}
