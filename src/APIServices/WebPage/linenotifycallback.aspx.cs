/*
 * Handles the redirect back from an OAuth authorization step. The page decrypts the state query
 * value into JSON that carries an id, a client ID and a type, then looks up that client's secret
 * in the LINE_clientdoc table. It then exchanges the code query value for an access token by
 * posting, through HttpPost, to the URL in the TokenURL setting. On success, the token, code and
 * IDs are passed to SqlDataSource1's select command. Once the type is known, it decides how each
 * outcome is reported: "A" redirects to HQ_LineNotify1.aspx with the message in its State value,
 * and other types write a script alert.
 */
using mainlib;
using System;
using System.Configuration;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Web;
using System.Web.Security;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using dblib;
using DevExpress.Web.ASPxEditors;



using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
public partial class LineNotifyCallback : System.Web.UI.Page
{
    #region "常數宣告"
    /// <summary>
    /// Return codes of HttpPost: CONST_SUCCEED means resCode holds the response body, and
    /// CONST_FAILURE means it holds an exception message.
    /// </summary>
    private const int CONST_SUCCEED = 0;
    private const int CONST_FAILURE = 1;
    #endregion
    #region (共用實體連結宣告區)

    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    protected ASP.global_asax ApplicationInstance
    {
        get
        {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }

    //系統&公司基本資訊(網頁抬頭)________________________________________
    public string getPageAddr(System.Web.UI.Page page)
    {
        string pageAddr = System.Web.Configuration.WebConfigurationManager.AppSettings["PageAddr"];
        return pageAddr;
    }

    public string getPageTitle(System.Web.UI.Page page)
    {
        string pageTitle = System.Web.Configuration.WebConfigurationManager.AppSettings["PageTitle"];
        return pageTitle;
    }

    /// <summary>
    /// Turns null into an empty string and anything else into its trimmed text, so "  ab " gives
    /// "ab" and DBNull.Value gives "" because its ToString is empty.
    /// </summary>
    public string ISDBNULLT(object oData)
    {
        if (oData == null)
        {
            return "";
        }

        return oData.ToString().Trim();
    }

    /// <summary>
    /// Any exception lands in the catch and becomes CONST_FAILURE. This includes the WebException
    /// that GetResponse throws for a non-success HTTP status, and an index error when paramVal is
    /// shorter than paramName.
    /// </summary>
    private static int HttpPost(string url, string[] paramName, string[] paramVal, ref string resCode, string Authorization)
    {
        try
        {
            // Create a request using a URL that can receive a post.
            HttpWebRequest request = WebRequest.Create(new Uri(url)) as HttpWebRequest;
            // Set the Method property of the request to POST.
            request.Credentials = CredentialCache.DefaultCredentials;

            WebHeaderCollection myWebHeaderCollection = request.Headers;
            // The header is added only when the value is non-empty, so callers pass "" to omit it;
            // a null value throws and is reported as failure.
            if (Authorization.Length > 0)
            {
                myWebHeaderCollection.Add("Authorization", Authorization);
            }

            request.Method = "POST";
            // Set the ContentType property of the WebRequest.
            request.ContentType = "application/x-www-form-urlencoded";

            // Create POST data and convert it to a byte array.
            StringBuilder sb = new StringBuilder();
            // Each pair becomes name=encodedValue&, so names {"code","redirect_uri"} with values
            // {"a b","x"} give "code=a+b&redirect_uri=x&". Names are not encoded, and a trailing &
            // stays on the body.
            for (int i = 0; i < paramName.Length; i++)
            {
                sb = sb.Append(paramName[i]);
                sb = sb.Append("=");
                sb = sb.Append(HttpUtility.UrlEncode(paramVal[i]));
                sb = sb.Append("&");
            }
            // ContentLength is taken from these UTF-8 bytes, so it matches exactly what is written
            // to the request stream.
            byte[] byteArray = Encoding.UTF8.GetBytes(sb.ToString());
            // Set the ContentLength property of the WebRequest.
            request.ContentLength = byteArray.Length;
            // Get the request stream.
            using (Stream dataStream = request.GetRequestStream())
            {
                // Write the data to the request stream.
                dataStream.Write(byteArray, 0, byteArray.Length);
            }
            // Get the response.
            using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
            {
                StreamReader reader = new StreamReader(response.GetResponseStream());
                resCode = reader.ReadToEnd();
            }
            return CONST_SUCCEED;
        }
        catch (Exception Err)
        {
            resCode = Err.Message;
            return CONST_FAILURE;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        mainlib.mainfunc clsMain = new mainlib.mainfunc();
        this.Page.Title = getPageTitle(this);
        // A missing query value becomes an empty string, and an empty code still goes on to the
        // token request.
        string code_str = Request.QueryString["code"] ?? string.Empty;
        string state_str = Request.QueryString["state"] ?? string.Empty;
        string CallbackURL_str = System.Web.Configuration.WebConfigurationManager.AppSettings["CallbackURL"];
        string AES_str = string.Empty;
        ASPxTextBox1.Text = state_str;
        // Turns each '@' back into '+', a Base64 character that a raw query string would otherwise
        // decode as a space.
        state_str = state_str.Replace("@", "+");
        ASPxTextBox2.Text = state_str;
        // The decrypted text must be JSON; JObject.Parse on the next line throws if it is not, and
        // nothing here catches that.
        AES_str = clsMain.aesDecryptBase64(state_str, "AES_KEY_16_CHARS");
        ASPxTextBox3.Text = AES_str;
        JObject json = JObject.Parse(AES_str);
        // Names and values are read into parallel arrays in the same property order, so index u
        // pairs each name with its value.
        string[] _name = json.Properties().Select(item => item.Name).ToArray();
        string[] _value = json.Properties().Select(item => item.Value.ToString()).ToArray();
        string AES_CREATE_ID = string.Empty;
        string AES_Client_ID = string.Empty;
        string AES_type = string.Empty;
        if (_value != null)
        {
            for (int u = 0; u < json.Count; u++)
            {
                string name = _name[u];
                // String tokens print without quotes and other tokens print as JSON, so stripping
                // quotes leaves plain text. For example, {"id":"u01","client_id":"c9","type":"A"}
                // yields AES_CREATE_ID u01, AES_Client_ID c9 and AES_type A; other names are
                // ignored.
                string value = _value[u].Replace("\"", "");
                if (name == "id")
                {
                    AES_CREATE_ID = value;
                }
                if (name == "client_id")
                {
                    AES_Client_ID = value;
                }
                if (name == "type")
                {
                    AES_type = value;
                }
            }
        }
        // Only the type is required here; an empty id or client ID passes on, and an empty client
        // ID simply matches no row below.
        if (AES_type.Length == 0)
        {
            Response.Write("<Script language='JavaScript'>alert('" + string.Format("解密失敗({0})", "AES_type is null") + "');</Script>");
            return;
        }
        // From here on, state_str holds the decrypted type rather than the query value, and every
        // outcome branch tests it.
        state_str = AES_type;
        string _Client_Secret = string.Empty;
        using (NEWPMSEntities newPMSE = new NEWPMSEntities())
        {
            try
            {
                LINE_clientdoc LINE_clientdoc = new LINE_clientdoc();
                LINE_clientdoc.Client_ID = AES_Client_ID;
                // If several rows share the client ID, the last one read wins. If none match,
                // Client_Secret stays null and the failure branch below runs.
                var items = from a in newPMSE.LINE_clientdoc where a.Client_ID == LINE_clientdoc.Client_ID select a;
                foreach (var itdoc in items)
                {
                    LINE_clientdoc.Client_ID = clsMain.ISDBNULLT(itdoc.Client_ID);
                    LINE_clientdoc.Client_Secret = clsMain.ISDBNULLT(itdoc.Client_Secret);
                    LINE_clientdoc.Client_NAME = clsMain.ISDBNULLT(itdoc.Client_NAME);
                    LINE_clientdoc.REMARK = clsMain.ISDBNULLT(itdoc.REMARK);
                    LINE_clientdoc.CREATE_ID = clsMain.ISDBNULLT(itdoc.CREATE_ID);
                    // A null CREATE_DT converts to DateTime.MinValue rather than throwing.
                    LINE_clientdoc.CREATE_DT = Convert.ToDateTime(itdoc.CREATE_DT);                    
                }
                if (string.IsNullOrEmpty(LINE_clientdoc.Client_Secret))
                {
                    if (state_str == "A")
                    {
                        Response.Redirect(String.Format("HQ_LineNotify1.aspx?Sel=HQ_LineNotify1&State={0}", "取得Client_Secret失敗。"));
                    }
                    else
                    {
                        Response.Write("<Script language='JavaScript'>alert('取得Client_Secret失敗。');</Script>");
                    }                    
                    return;
                }
                _Client_Secret = LINE_clientdoc.Client_Secret;
            }
            catch (Exception Err)
            {
                // Database or query errors are reported the same way, with the message URL-encoded
                // for the redirect and JavaScript-encoded for the alert.
                if (state_str == "A")
                {
                    Response.Redirect(String.Format("HQ_LineNotify1.aspx?Sel=HQ_LineNotify1&State={0}", HttpUtility.UrlEncode(Err.Message)));
                }
                else
                {
                    Response.Write("<Script language='JavaScript'>alert('" + HttpUtility.JavaScriptStringEncode(Err.Message) + "');</Script>");
                }                
                return;
            }
        }

        string resToken = string.Empty;
        string resStatus = string.Empty;
        string resMessage = string.Empty;
        string resAccess_token = string.Empty;
        string errStr = string.Empty;
        bool succeed = false;

        // The arrays line up by index under the authorization_code grant: the code from the query,
        // the configured CallbackURL as redirect_uri, and the client ID and secret found above.
        string[] _paramName = { "grant_type", "code", "redirect_uri", "client_id", "client_secret" };
        string[] _paraVal = {"authorization_code", code_str, CallbackURL_str, AES_Client_ID, _Client_Secret };
        // The empty Authorization argument means no header is sent, since the client credentials
        // travel in the form body.
        if (HttpPost(System.Web.Configuration.WebConfigurationManager.AppSettings["TokenURL"], _paramName, _paraVal, ref resToken, "") == CONST_SUCCEED)
        {
            JObject json2 = JObject.Parse(resToken);
            string[] _name2 = json2.Properties().Select(item => item.Name).ToArray();
            string[] _value2 = json2.Properties().Select(item => item.Value.ToString()).ToArray();
            if (_value2 != null)
            {
                for (int u = 0; u < _name2.Length; u++)
                {
                    string name = _name2[u];
                    string value = _value2[u].Replace("\"", "");  
                    if (name.Equals("status"))
                    {
                        resStatus = value;
                    }
                    if (name.Equals("message"))
                    {
                        resMessage = value;
                    }
                    if (name.Equals("access_token"))
                    {
                        resAccess_token = value;
                    }
                }
            }
            // Success depends on the status field inside the JSON body, compared as text; a
            // numeric 200 prints as "200". Any other value, or a missing status field, builds an
            // error text from status and message.
            if (resStatus.Equals("200"))
            {
                succeed = true;
            }
            else
            {
                errStr = string.Format("1.token錯誤。{0}：{1}", resStatus, resMessage);
            }
        }
        else
        {
            // Here resToken holds HttpPost's exception message, not a response body.
            errStr = string.Format("2.token錯誤。{0}", resToken);
        }

        // Failure is reported three ways: "A" redirects, "B" alerts, and any other type alerts
        // with the type added to the text.
        if (!succeed)
        {
            if (state_str == "A")
            {
                Response.Redirect(String.Format("HQ_LineNotify1.aspx?Sel=HQ_LineNotify1&State={0}", HttpUtility.UrlEncode(string.Format("取得權杖失敗。{0}", errStr))));
            }
            else if (state_str == "B")
            {
                Response.Write("<Script language='JavaScript'>alert('" + HttpUtility.JavaScriptStringEncode(string.Format("取得權杖失敗。{0}", errStr)) + "');</Script>");
            }            
            else
            {
                Response.Write("<Script language='JavaScript'>alert('" + HttpUtility.JavaScriptStringEncode(string.Format("取得權杖失敗。{0}{1}", state_str, errStr)) + "');</Script>");
            }
            return;
        }

        // Clearing first makes these four values the full parameter set. Select then runs the data
        // source's select command at once, and its returned data is not read here.
        SqlDataSource1.SelectParameters.Clear();
        SqlDataSource1.SelectParameters.Add("authorize_code", code_str);
        SqlDataSource1.SelectParameters.Add("access_token", resAccess_token);
        SqlDataSource1.SelectParameters.Add("Client_ID", AES_Client_ID);
        SqlDataSource1.SelectParameters.Add("CREATE_ID", AES_CREATE_ID);//系統id
        SqlDataSource1.Select(DataSourceSelectArguments.Empty);

        // Success is reported with the same three-way split on the type as failure.
        if (state_str == "A")
        {
            Response.Redirect(String.Format("HQ_LineNotify1.aspx?Sel=HQ_LineNotify1&State={0}", "取得權杖成功，感謝您的加入。"));
        }
        else if (state_str == "B")
        {
            Response.Write("<Script language='JavaScript'>alert('取得權杖成功，感謝您的加入。');</Script>");
        }
        else
        {
            Response.Write("<Script language='JavaScript'>alert('" + string.Format("取得權杖成功，感謝您的加入。{0}", state_str) + "');</Script>");
        }
    }
    #endregion
}
