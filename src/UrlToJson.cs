/*
 * Performs a synchronous HTTP GET and parses the body as a JSON array of objects. Callers create
 * one instance per request, call getDataFromUrl, then read the public fields instead of a return
 * value. Status 0 means a non-empty body was parsed into array, 1 means an empty or whitespace
 * body, and 2 means an exception whose message is stored in requestResponse. The call blocks the
 * calling thread until the whole response has been read.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;

namespace RENNEDEX
{
    public class UrlToJson
    {
        public int status;
        public string requestResponse;
        public string content;
        public JObject[] array;
        ManualResetEvent allDone = new ManualResetEvent(false);
        public UrlToJson()
        {
        }
        public void getDataFromUrl(string url)
        {
            WebRequest request = WebRequest.Create(url);
            // A null proxy sends the request directly instead of through the system proxy.
            request.Proxy = null;
            request.ContentType = "application/json";
            request.Method = "GET";
            // NoCacheNoStore keeps responses out of any cache in both directions, so every call
            // reaches the server.
            System.Net.Cache.HttpRequestCachePolicy cachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);

            request.CachePolicy = cachePolicy;
            try
            {
                using (WebResponse response = request.GetResponse())
                using (HttpWebResponse httpResponse = response as HttpWebResponse)
                {
                    if (httpResponse.StatusCode != HttpStatusCode.OK)
                    {
                        status = (int)httpResponse.StatusCode;
                        requestResponse = "Le serveur a renvoyé un code " + status;
                    }
                    using (var reader = new System.IO.StreamReader(httpResponse.GetResponseStream()))
                    {
                        content = reader.ReadToEnd();
                        // On an empty body, array keeps its previous value, which is null on a
                        // fresh instance.
                        if (string.IsNullOrWhiteSpace(content))
                        {
                            status = 1;
                            requestResponse = "Aucune donnée";
                        }
                        else
                        {
                            // A body that is not a JSON array makes ToArray throw; that exception
                            // is caught below and reported as status 2.
                            array = ToArray();
                            requestResponse = "Transfert des données correct";
                            status = 0;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Network failures, error responses raised as exceptions and parse errors all end
                // here with status 2.
                status = 2;
                requestResponse = e.Message;
            }
        }
        /// <summary>
        /// Returns null when no content was read; children that are not objects are skipped, so
        /// [1,{"a":2}] yields one element.
        /// </summary>
        public List<JObject> ToList()
        {
            List<JObject> l = new List<JObject>();
            if (content != null)
            {
                JArray a = JArray.Parse(content);
                foreach (JObject e in a.Children<JObject>())
                    l.Add(e);
                return l;
            }
            else
                return null;
        }
        /// <summary>
        /// Same parsing as ToList, returned as an array; this is what getDataFromUrl stores in
        /// array.
        /// </summary>
        public JObject[] ToArray()
        {
            List<JObject> l = new List<JObject>();
            if (content != null)
            {
                JArray a = JArray.Parse(content);
                foreach (JObject e in a.Children<JObject>())
                    l.Add(e);
                return l.ToArray();
            }
            else
                return null;
        }
    }
}
