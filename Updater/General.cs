/*
 * Fetches the update list from the service as JSON text and turns it into UpdateModel objects. Any
 * failure, whether network or parsing, ends as null rather than an exception, so callers must
 * check for null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Updater
{
    public class General
    {
        public string API_V1 = "https://api.updates.example/api/v1/";

        public async Task<List<UpdateModel>> GetUpdate()
        {
            try
            {
                String jsonret = await GetAPIContentAsync("get-updates");

                // A null body from GetAPIContentAsync makes deserialization throw, and the catch
                // turns that into null.
                return await Task.Run(() => JsonConvert.DeserializeObject<List<UpdateModel>>(jsonret));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<string> GetAPIContentAsync(string uri_endpoint)
        {
            try
            {
                HttpClient client = new HttpClient();

                return await client.GetStringAsync(API_V1 + uri_endpoint);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
