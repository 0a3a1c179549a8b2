/*
 * Code-behind of a page that requests a token. Clicking the button posts the entered username,
 * password, client id and secret, with grant_type "password", as form values to the URL in the
 * URLToken app setting, and the page shows the reply.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Specialized;
using System.Web.Configuration;
using BelraRen;
namespace ExemploAPI
{
    public partial class Default : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void btnToken_Click(object sender, EventArgs e)
        {
            try
            {
                NameValueCollection parametros = new NameValueCollection();
                parametros.Add("username", txtusername.Text);
                parametros.Add("password", txtpassword.Text);
                parametros.Add("client_id", txtclientid.Text);
                parametros.Add("client_secret", txtclientsecret.Text);
                parametros.Add("grant_type", "password");

                // The reply, or a WebException message returned by GetData, is HTML-encoded so it
                // displays as text.
                LiteralResultado.Text = HttpUtility.HtmlEncode(JSON.GetData(WebConfigurationManager.AppSettings["URLToken"], parametros));
            }
            catch (Exception ex)
            {
                // Other exceptions are shown with an "ERRO " prefix.
                LiteralResultado.Text = HttpUtility.HtmlEncode("ERRO " + ex.Message);
            }

        }
    }
}
