/*
 * Tests the JSON helper's HTTP calls, each against its own local server. Servidor picks a free
 * loopback port and starts an HttpListener there. A background task then answers every request
 * with the same status and body, and records what arrived in Pedidos. Each test calls GetData,
 * PostData or PostDataGetString, then checks the returned text or the thrown exception, and the
 * recorded requests. Leaving the using block disposes the server, which closes its listener and
 * stops the loop.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BelraRen;
using Xunit;

namespace BelraRen.Tests
{
    public class JSONTests
    {
        // An HttpListener on 127.0.0.1 that answers each request with one status and body, and
        // keeps the method, raw URL, Authorization, Content-Type and body of what arrived.
        class Servidor : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            /// <summary>
            /// Port 0 is resolved to a free port once, when the field is initialised; the trailing
            /// slash is required for an HttpListener prefix.
            /// </summary>
            public readonly string URL = "http://127.0.0.1:" + PortaLivre() + "/";
            /// <summary>
            /// Each entry holds five strings in a fixed order that the tests index 0 to 4: method,
            /// raw URL, Authorization, Content-Type, body.
            /// </summary>
            public readonly List<string[]> Pedidos = new List<string[]>();

            public Servidor(int status, string resposta)
            {
                listener.Prefixes.Add(URL);
                listener.Start();
                Task.Run(() =>
                {
                    while (true)
                    {
                        HttpListenerContext ctx;
                        // Once Dispose closes the listener, GetContext throws, and returning here
                        // ends the background task.
                        try { ctx = listener.GetContext(); } catch { return; }
                        HttpListenerRequest req = ctx.Request;
                        string corpo = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
                        // The lock is needed because the pool thread adds entries while the test
                        // thread may be reading the list.
                        lock (Pedidos)
                            Pedidos.Add(new[] { req.HttpMethod, req.RawUrl, req.Headers["Authorization"], req.ContentType, corpo });
                        byte[] bytes = Encoding.UTF8.GetBytes(resposta);
                        ctx.Response.StatusCode = status;
                        // Setting the length means an empty reply is still sent with
                        // Content-Length 0, which PostDataSendsTheObjectWithTheVerbAndToken relies
                        // on.
                        ctx.Response.ContentLength64 = bytes.Length;
                        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        ctx.Response.Close();
                    }
                });
            }

            public static int PortaLivre()
            {
                // Binding port 0 lets the OS choose an unused port; stopping the listener frees
                // that port for HttpListener or for the unreachable-port check.
                TcpListener tcp = new TcpListener(IPAddress.Loopback, 0);
                tcp.Start();
                int porta = ((IPEndPoint)tcp.LocalEndpoint).Port;
                tcp.Stop();
                return porta;
            }

            public void Dispose() { listener.Close(); }
        }

        [Fact]
        public void GetDataPostsTheFormAndReturnsTheReply()
        {
            using (Servidor s = new Servidor(200, "{\"nome\":\"José\"}"))
            {
                NameValueCollection parametros = new NameValueCollection { { "username", "José" }, { "grant_type", "password" } };

                Assert.Equal("{\"nome\":\"José\"}", JSON.GetData(s.URL + "token", parametros));
                string[] p = s.Pedidos[0];
                Assert.Equal("POST", p[0]);
                Assert.Equal("/token", p[1]);
                Assert.StartsWith("application/x-www-form-urlencoded", p[3]);
                // "José" is form-encoded with é as its UTF-8 bytes C3 A9, giving %c3%a9;
                // ignoreCase accepts either hex case.
                Assert.Equal("username=Jos%c3%a9&grant_type=password", p[4], ignoreCase: true);
            }
            // Nothing listens on a port just freed: the transport error comes back as text.
            Assert.NotEmpty(JSON.GetData("http://127.0.0.1:" + Servidor.PortaLivre() + "/", new NameValueCollection()));
        }

        [Fact]
        public void GetDataWithIsGetSendsTheTokenAndTheQuery()
        {
            using (Servidor s = new Servidor(200, "olá"))
            {
                NameValueCollection parametros = new NameValueCollection { { "a", "1" }, { "b", "2" }, { "c", "x & é" } };

                Assert.Equal("olá", JSON.GetData(s.URL + "dados", "abc", parametros, true));
                Assert.Equal("olá", JSON.GetData(s.URL + "dados", "", parametros, true));
                // In the query, the space in "x & é" becomes +, & becomes %26 and é becomes
                // %C3%A9; the second call, with an empty token, sends no Authorization header.
                Assert.Equal(new[] { "GET", "/dados?a=1&b=2&c=x+%26+%C3%A9", "Bearer abc" }, new[] { s.Pedidos[0][0], s.Pedidos[0][1], s.Pedidos[0][2] });
                Assert.Null(s.Pedidos[1][2]);
            }
        }

        [Fact]
        public void PostDataSendsTheObjectWithTheVerbAndToken()
        {
            // An empty reply with Content-Length 0: under Mono an unclosed one holds one of the two
            // connections allowed to a host, and the third call hangs.
            using (Servidor s = new Servidor(200, ""))
            {
                for (int i = 0; i < 3; i++)
                    JSON.PostData(s.URL + "clientes", "abc", JSON.Metodo.PUT, new { nome = "José" });

                // All three requests arriving shows that each earlier response was released.
                Assert.Equal(3, s.Pedidos.Count);
                Assert.Equal(new[] { "PUT", "/clientes", "Bearer abc", "application/json", "{\"nome\":\"José\"}" }, s.Pedidos[2]);
            }
            // A 500 status makes PostData throw a plain Exception.
            using (Servidor s = new Servidor(500, "falhou"))
                Assert.Throws<Exception>(() => JSON.PostData(s.URL, "abc", JSON.Metodo.POST, new { nome = "José" }));
        }

        [Fact]
        public void PostDataGetStringReturnsTheReplyOrTheErrorBody()
        {
            using (Servidor s = new Servidor(200, "{\"id\":\"ção\"}"))
            {
                Assert.Equal("{\"id\":\"ção\"}", JSON.PostDataGetString(s.URL, JSON.Metodo.PATCH, new { nome = "José" }));
                // PostDataGetString takes no token, so no Authorization header is recorded.
                Assert.Equal(new[] { "PATCH", "/", null, "application/json", "{\"nome\":\"José\"}" }, s.Pedidos[0]);
            }
            // On a 400 status, the thrown message is the error body itself.
            using (Servidor s = new Servidor(400, "{\"erro\":\"inválido\"}"))
                Assert.Equal("{\"erro\":\"inválido\"}", Assert.Throws<Exception>(() => JSON.PostDataGetString(s.URL, JSON.Metodo.POST, new { })).Message);
        }
    }
}
