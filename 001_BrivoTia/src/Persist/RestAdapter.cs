/*
 * Implements IAdapter over HTTP. Each call maps to a resource path under the base address set in
 * Init, sent as a GET or as a POST whose JSON body wraps the payload. Payloads are turned into
 * text by Serializzatore and carried in RestfulResult.Messaggio inside a one-key envelope.
 * Responses are read as JSON into RestResult, whose Result bytes Serializzatore turns back into
 * PersistUnit values. The assembly attribute registers the class with the Xamarin.Forms
 * DependencyService. Init must run before any other call, since it creates the HttpClient that
 * Dispose releases.
 */
using System;
using System.Net.Http;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;

using System.Text;
using Newtonsoft.Json;
using System.Net;

[assembly: Xamarin.Forms.Dependency(typeof(BrivoTia.Persist.RestAdapter))]
namespace BrivoTia.Persist
{
    /// <summary>
    /// Wire shape used in both directions: Messaggio carries text, and Result carries bytes, which
    /// Json.NET writes as base64.
    /// </summary>
    [DataContract(Namespace = "http://www.vendor.example")]
    public class RestfulResult
    {
        [DataMember]
        public byte[] Result { get; set; }
        [DataMember]
        public string Messaggio { get; set; }
    }
    /// <summary>
    /// Each property below is a key the server may answer with. All of them read and write the one
    /// _result, so whichever key the response uses fills the same object.
    /// </summary>
    public class RestResult
    {
        RestfulResult _result;
        public byte[] Result
        {
            get { return _result.Result; }
            set { _result.Result = value; }
        }

        public RestfulResult ReadResult { get => _result; set => _result = value; }
        public RestfulResult ReadListResult { get => _result; set => _result = value; }
        public RestfulResult ReadListFilterFieldsResult { get => _result; set => _result = value; }
        public RestfulResult ReadListFilterWhereResult { get => _result; set => _result = value; }
        public RestfulResult DeleteResult { get => _result; set => _result = value; }
        public RestfulResult SaveResult { get => _result; set => _result = value; }
        public RestfulResult ExecuteSpecialResult { get => _result; set => _result = value; }
    }
    public class RestAdapter:IAdapter
    {
        protected HttpClient _http = null;
        /// <summary>
        /// Streams the body as UTF-8 into the JSON reader rather than loading it as one string. A
        /// non-success status becomes an Exception carrying the reason phrase.
        /// NullValueHandling.Ignore leaves members untouched where the JSON holds null.
        /// </summary>
        private async Task<RestResult> GetResultAsync(string resource)
        {
            RestResult rs;

            try
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.NullValueHandling = NullValueHandling.Ignore;
                using (HttpResponseMessage responseGet = await _http.GetAsync(resource))
                {
                    if (responseGet.IsSuccessStatusCode)
                    {
                        using (System.IO.Stream streamToReadFrom = await responseGet.Content.ReadAsStreamAsync())
                        {
                            using (System.IO.TextReader streamToWriteTo = new System.IO.StreamReader(streamToReadFrom, System.Text.Encoding.UTF8))
                            {
                                using (JsonTextReader jsr = new JsonTextReader(streamToWriteTo))
                                {
                                    rs = serializer.Deserialize<RestResult>(jsr);
                                }
                            }
                        }
                    }
                    else throw new Exception(responseGet.ReasonPhrase);
                }
            }
            catch (Exception ee)
            {
                throw ee;
            }
            return rs;
        }
        /// <summary>
        /// Works like GetResultAsync but posts content that the caller has already built.
        /// </summary>
        private async Task<RestResult>  PostAsync(string resource, HttpContent content)
        {
            RestResult rs;

            try
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.NullValueHandling = NullValueHandling.Ignore;
                using (HttpResponseMessage responseGet =await  _http.PostAsync(resource,content))
                {
                    if (responseGet.IsSuccessStatusCode)
                    {
                        using (System.IO.Stream streamToReadFrom = await responseGet.Content.ReadAsStreamAsync())
                        {
                            using (System.IO.TextReader streamToWriteTo = new System.IO.StreamReader(streamToReadFrom, System.Text.Encoding.UTF8))
                            {
                                using (JsonTextReader jsr = new JsonTextReader(streamToWriteTo))
                                {
                                    rs = serializer.Deserialize<RestResult>(jsr);
                                }
                            }
                        }
                    }
                    else throw new Exception(responseGet.ReasonPhrase);
                }
            }
            catch (Exception ee)
            {
                throw ee;
            }
            return rs;
        }
        /// <summary>
        /// Returns the text between &lt;TITLE&gt; and &lt;/TITLE&gt;, matched case-insensitively; 7
        /// is the length of &lt;TITLE&gt;. For &lt;title&gt;Bad&lt;/title&gt;, x is 0 and y is 10,
        /// giving Substring(7, 3) = Bad. If a tag is missing, IndexOf gives -1 and Substring
        /// throws.
        /// </summary>
        private string ExtractError(string html)
        {
            var x = html.IndexOf("<TITLE>", System.StringComparison.OrdinalIgnoreCase);
            var y = html.IndexOf("</TITLE>", System.StringComparison.OrdinalIgnoreCase);

            return "Server response: " + html.Substring(x + 7, y - x - 7);
        }
        #region IAdapter Members

        public void Init(string connection_string)
        {
            // Credentials come from the BRIVOTIA_API_USER and BRIVOTIA_API_PASSWORD environment
            // variables; an unset variable yields null.
            HttpClientHandler ch = new HttpClientHandler()
            {
                Credentials = new NetworkCredential(Environment.GetEnvironmentVariable("BRIVOTIA_API_USER"), Environment.GetEnvironmentVariable("BRIVOTIA_API_PASSWORD")), MaxConnectionsPerServer=120
            };
            _http = new HttpClient(ch);

            // The connection string must be an absolute URI, or the Uri constructor throws.
            // Resource paths are relative, so a base ending in /api/ resolves SAVE to /api/SAVE,
            // while one ending in /api resolves it to /SAVE.
            Uri u = new Uri(connection_string);
            // Ten minutes; a slower response ends in a TaskCanceledException.
            _http.Timeout = new TimeSpan(0, 10, 0);
            _http.BaseAddress = u;
        }

        public void Dispose()
        {
            _http.Dispose();
        }

        public async Task< object> ExecuteScalarAsync(string command_string)
        {
            // SerializeObject quotes and escapes the command, so quotes inside it cannot break the
            // envelope. The RestResult is returned boxed as object.
            string gls = @"{""command_string"":" + JsonConvert.SerializeObject(command_string) + "}";
            var content = new StringContent(gls, Encoding.UTF8, "application/json");

            return await PostAsync("EXECUTES", content);
        }

        /// <summary>
        /// Sends the command as plain text with no JSON envelope. Because the method is async void,
        /// callers cannot await it, and a failure surfaces on the synchronization context rather
        /// than to the caller.
        /// </summary>
        public async void ExecuteAsync(string command_string)
        {
            await PostAsync("EXECUTE", new StringContent(command_string));
        }

        public async Task<List<PersistUnit>> ReadListAsync(PersistUnit pu, Hashtable fieldsvalue)
        {
            RestfulResult rs = new RestfulResult();
            // The Hashtable is serialized to bytes, decoded as UTF-8 and nested as the escaped
            // Messaggio string, beside a null Result, under the fields key.
            rs.Messaggio = Encoding.UTF8.GetString(Serializzatore<Hashtable>.Serializza(fieldsvalue, false));

            string gls = @"{""fields"":" + JsonConvert.SerializeObject(rs) + "}";
            var content = new StringContent(gls, Encoding.UTF8, "application/json");

            var response = await PostAsync(string.Format("READ/FIELDS/NAME/{0}",pu.Name),content);

            // The server's Result bytes must deserialize to a PersistUnit array, which is then
            // copied into a new list.
            return new List<PersistUnit>(Serializzatore<PersistUnit[]>.Deserializza(response.Result, true));
        }
        

        public async Task<object> ExecuteSpecialAsync(string command_string, PersistUnit pu)
        {

            RestfulResult rs = new RestfulResult();
            rs.Messaggio = Encoding.UTF8.GetString(Serializzatore<PersistUnit>.Serializza(pu, false));

            string gls = @"{""oggetto"":" + JsonConvert.SerializeObject(rs) + "}";
            var content = new StringContent(gls, Encoding.UTF8, "application/json");

            // command_string becomes the final path segment as it stands. The raw RestResult is
            // returned rather than a deserialized unit.
            var response = await PostAsync(string.Format("SPECIAL/{0}", command_string),content);

            return response;
        }

        public async Task<PersistUnit> ReadAsync(PersistUnit pu)
        {
            var response = await GetResultAsync(string.Format("READ/NAME/{0}/GUID/{1}", pu.Name, pu.Uid));

            return Serializzatore<PersistUnit>.Deserializza(response.Result, true);
        }

        public async Task<PersistUnit> ReadAsync(Guid uid, string name)
        {
            // The Guid is formatted into the path in its default hyphenated form.
            var response = await GetResultAsync(string.Format("READ/NAME/{0}/GUID/{1}", name, uid));

            return Serializzatore<PersistUnit>.Deserializza(response.Result, true);
        }

        public async Task<List<PersistUnit>> ReadListAsync(PersistUnit pu)
        {
            // Fetches every unit stored under pu.Name, with no filter.
            var response = await GetResultAsync(string.Format("READ/NAME/{0}", pu.Name));

            return new List<PersistUnit>(Serializzatore<PersistUnit[]>.Deserializza(response.Result, true ));
        }

        public async Task<List<PersistUnit>> ReadListAsync(PersistUnit pu, string whereclausole)
        {
            RestfulResult filtro = new RestfulResult();
            // The where text goes unchanged into Messaggio under the filtro key.
            filtro.Messaggio = whereclausole;

            string gls = @"{""filtro"":" + JsonConvert.SerializeObject(filtro) + "}";
            var content = new StringContent(gls, Encoding.UTF8, "application/json");

            var response = await PostAsync(string.Format("READ/WHERE/NAME/{0}",pu.Name),content);

            return new List<PersistUnit>(Serializzatore<PersistUnit[]>.Deserializza(response.Result, true));
        }

        public async Task<string> DeleteAsync(PersistUnit pu)
        {
            var response = await GetResultAsync(string.Format("DELETE/NAME/{0}/GUID/{1}", pu.Name,pu.Uid));

            // DeleteResult is one of the aliases of the single RestfulResult, so this returns the
            // message whatever key the server answered with.
            return response.DeleteResult.Messaggio;
        }

        public async Task<PersistUnit> SaveAsync(PersistUnit pu)
        {
            RestfulResult rs = new RestfulResult();
            rs.Messaggio = Encoding.UTF8.GetString(Serializzatore<PersistUnit>.Serializza(pu, false));

            string gls = @"{""pu"":" + JsonConvert.SerializeObject(rs) + "}";
            var content = new StringContent(gls, Encoding.UTF8, "application/json");

            var response = await PostAsync("SAVE",content);

            // Returns the unit deserialized from the server's response, which is a new object
            // rather than the pu passed in.
            return Serializzatore<PersistUnit>.Deserializza(response.Result, true);
        }
        #endregion
    }
}
