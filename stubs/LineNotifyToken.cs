// Stand-in for LINE Notify's token endpoint (POST /oauth/token), which cannot be reached here.
// It listens on 127.0.0.1 at the port given, issues a new random access_token for a complete
// authorization_code request, and answers anything else with status 400.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

class LineNotifyToken
{
    static void Main(string[] args)
    {
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
        listener.Start();
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
            string message = null;
            if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != "/oauth/token")
            {
                message = "no such endpoint";
            }
            else if (form["grant_type"] != "authorization_code")
            {
                message = "grant_type must be authorization_code";
            }
            foreach (string name in new[] { "code", "redirect_uri", "client_id", "client_secret" })
            {
                // Any non-empty value passes here, whereas a real OAuth 2.0 token endpoint also
                // checks the authorization code and client credentials before issuing a token.
                if (message == null && string.IsNullOrEmpty(form[name]))
                {
                    message = name + " is required";
                }
            }
            string json = message == null
                ? "{\"status\":200,\"message\":\"access_token is issued\",\"access_token\":\"" + Guid.NewGuid().ToString("N") + "\"}"
                : "{\"status\":400,\"message\":\"" + message + "\"}";
            byte[] body = Encoding.UTF8.GetBytes(json);
            context.Response.StatusCode = message == null ? 200 : 400;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
