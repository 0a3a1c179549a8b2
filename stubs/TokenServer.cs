// Stand-in for the API's sign-in service, which can't be reached here: an HttpListener on
// 127.0.0.1:8081 that answers POST /token with the password grant. Run: dotnet run stubs/TokenServer.cs
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

HttpListener listener = new HttpListener();
listener.Prefixes.Add("http://127.0.0.1:8081/");
listener.Start();
while (true)
{
    HttpListenerContext ctx = listener.GetContext();
    var form = HttpUtility.ParseQueryString(new StreamReader(ctx.Request.InputStream).ReadToEnd());
    (int status, string resposta) = (400, "{\"error\":\"invalid_request\"}");
    if (ctx.Request.HttpMethod != "POST" || ctx.Request.Url.AbsolutePath != "/token")
        (status, resposta) = (404, "");
    else if (form["grant_type"] != "password")
        resposta = "{\"error\":\"unsupported_grant_type\"}";
    else if (!Array.Exists(new[] { "username", "password", "client_id", "client_secret" }, k => string.IsNullOrEmpty(form[k])))
        (status, resposta) = (200, "{\"access_token\":\"" + Guid.NewGuid().ToString("N") + "\",\"token_type\":\"bearer\",\"expires_in\":3600}");
    ctx.Response.StatusCode = status;
    ctx.Response.ContentType = "application/json";
    byte[] bytes = Encoding.UTF8.GetBytes(resposta);
    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
    ctx.Response.Close();
}
