/*
 * Wraps WebClient and HttpWebRequest to send JSON-oriented HTTP calls and return or discard the
 * reply text. The GetData overloads all funnel into the four-argument form. That form either
 * builds a query string and issues a GET, or posts the collection as form values. The PostData
 * overloads serialize an object with JavaScriptSerializer and pass the string to the overload that
 * writes it as the request body. PostDataGetString does the same without a token and returns the
 * reply. No state is shared between calls.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.IO;

namespace BelraRen
{
    public class JSON
    {
        /// <summary>
        /// The member names are sent verbatim as the HTTP method through ToString, so Metodo.PATCH
        /// becomes "PATCH".
        /// </summary>
        public enum Metodo { POST, PUT, PATCH, DELETE, COPY, OPTIONS }
        /// <summary>
        /// IsGet is false here, so the collection is sent as a form post and no token is used.
        /// </summary>
        public static string GetData(string URL, NameValueCollection parametros)
        {
            return GetData(URL, "", parametros, false);
        }
        /// <summary>
        /// Also takes the post branch, with an empty form body.
        /// </summary>
        public static string GetData(string URL)
        {
            NameValueCollection parametros = new NameValueCollection();

            return GetData(URL, "", parametros, false);
        }
        /// <summary>
        /// Passing a token selects the GET branch, which adds the Bearer header when the token is
        /// not empty.
        /// </summary>
        public static string GetData(string URL, string Token)
        {
            NameValueCollection parametros = new NameValueCollection();

            return GetData(URL, Token, parametros, true);
        }
        public static string GetData(string URL, string Token, bool IsGet)
        {
            NameValueCollection parametros = new NameValueCollection();

            return GetData(URL, Token, parametros, IsGet);
        }

        /// <summary>
        /// In the post branch the token and the JSON headers are not applied, and
        /// WebClient.UploadValues sends the collection URL-encoded. A WebException is not rethrown;
        /// its message is returned in place of the reply, so callers get it through the same string
        /// result.
        /// </summary>
        public static string GetData(string URL, string Token, NameValueCollection parametros, bool IsGet)
        {
            using (WebClient wc = new WebClient())
            {
                try
                {
                    if (IsGet)
                    {
                        wc.Headers["Content-Type"] = "application/json";
                        wc.Headers["Accept"] = "application/json";
                        if (Token != "")
                            wc.Headers["Authorization"] = "Bearer " + Token;

                        wc.Encoding = Encoding.UTF8;
                        string parametrosURL = "";
                        if (parametros.Count > 0)
                        {
                            foreach (string key in parametros)
                            {
                                string value = parametros[key];
                                // Names and values are URL-encoded, for example a=1 and b="x y" give
                                // "a=1&b=x+y&" before the trailing '&' is trimmed.
                                parametrosURL = parametrosURL + WebUtility.UrlEncode(key) + "=" + WebUtility.UrlEncode(value) + "&";
                            }
                            // Drops the final '&', which the loop always leaves because Count was
                            // above zero.
                            parametrosURL = parametrosURL.Substring(0, parametrosURL.Length - 1);
                            URL = URL + "?" + parametrosURL;
                        }
                        return wc.DownloadString(URL);
                    }
                    else
                    {
                        // UploadValues posts the collection as form values and returns the raw
                        // reply bytes.
                        var outDatas = wc.UploadValues(URL, parametros);
                        // The reply bytes are decoded as UTF-8, not through wc.Encoding.
                        return Encoding.UTF8.GetString(outDatas);

                    }
                }
                catch (WebException ex)
                {
                    return ex.Message;
                }
            }
        }
        /// <summary>
        /// Serializes data to JSON and delegates to the string overload, which sends it as the
        /// body.
        /// </summary>
        public static void PostData(string URL, string Token, Metodo Metod, object data)
        {
            System.Web.Script.Serialization.JavaScriptSerializer jsonSerial = new System.Web.Script.Serialization.JavaScriptSerializer();

            string postData = jsonSerial.Serialize(data);
            PostData(URL, Token, Metod, postData);

        }
        /// <summary>
        /// Same path with an empty token, so no Authorization header is added.
        /// </summary>
        public static void PostData(string URL, Metodo Metod, object data)
        {
            System.Web.Script.Serialization.JavaScriptSerializer jsonSerial = new System.Web.Script.Serialization.JavaScriptSerializer();

            string postData = jsonSerial.Serialize(data);
            PostData(URL, "", Metod, postData);
        }
        /// <summary>
        /// The body is UTF-8-encoded, and the response is read but not returned to the caller.
        /// </summary>
        public static void PostData(string URL, string Token, Metodo Metod, string data)
        {
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(URL));

                httpWebRequest.Accept = "application/json";
                httpWebRequest.ContentType = "application/json";
                if (Token != "")
                    httpWebRequest.Headers.Add("Authorization", "Bearer " + Token);
                // The enum name becomes the verb, for example Metodo.DELETE gives "DELETE".
                httpWebRequest.Method = Metod.ToString();

                UTF8Encoding encoding = new UTF8Encoding();
                byte[] bytes = encoding.GetBytes(data);


                // The body is written and the stream closed before GetResponse, so the request is
                // complete when the response is requested.
                Stream newStream = httpWebRequest.GetRequestStream();
                newStream.Write(bytes, 0, bytes.Length);
                newStream.Close();

                WebResponse resposta = httpWebRequest.GetResponse();
                Stream respostaStream = resposta.GetResponseStream();
                StreamReader respostaReader = new StreamReader(respostaStream);
                // The reply body is drained and discarded, so a caller only learns of failures,
                // which arrive as a WebException.
                respostaReader.ReadToEnd();
                resposta.Close();
            }
            catch (WebException ex)
            {
                // The error response is closed, and only the WebException message is carried on in
                // a plain Exception.
                if (ex.Response != null)
                    ex.Response.Close();
                throw new Exception(ex.Message);

            }
        }

        /// <summary>
        /// Sends no Authorization header and returns the reply body as text.
        /// </summary>
        public static string PostDataGetString(string URL, Metodo Metod, object data)
        {
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(URL));

                httpWebRequest.Accept = "application/json";
                httpWebRequest.ContentType = "application/json";
                httpWebRequest.Method = Metod.ToString();

                System.Web.Script.Serialization.JavaScriptSerializer jsonSerial = new System.Web.Script.Serialization.JavaScriptSerializer();

                string postData = jsonSerial.Serialize(data);


                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(postData);


                Stream newStream = httpWebRequest.GetRequestStream();
                newStream.Write(bytes, 0, bytes.Length);
                newStream.Close();

                WebResponse resposta = httpWebRequest.GetResponse();
                Stream respostaStream = resposta.GetResponseStream();
                StreamReader respostaReader = new StreamReader(respostaStream);
                string resultado = respostaReader.ReadToEnd();
                resposta.Close();


                return resultado;
            }
            catch (WebException ex)
            {
                // Without a response only the message is kept; otherwise the server's error body
                // becomes the exception message.
                if (ex.Response == null)
                    throw new Exception(ex.Message);
                string errMessage = new StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                ex.Response.Close();
                throw new Exception(errMessage);

            }
        }

    }
}
