namespace ExemploAPI
{
    public partial class Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox txtusername;

        protected global::System.Web.UI.WebControls.TextBox txtpassword;

        protected global::System.Web.UI.WebControls.TextBox txtclientid;

        protected global::System.Web.UI.WebControls.TextBox txtclientsecret;

        protected global::System.Web.UI.WebControls.Button btnToken;

        protected global::System.Web.UI.WebControls.Literal LiteralResultado;
    }
}
