using System.Net;
using System.IO;
using System.Threading.Tasks;

namespace RenbeRex;

public static class HTTP_handler
{
    public static void CreatePostRequest(string address, string uri, string data)
    {
        // Blocks rather than awaits, so calling this on the UI thread freezes it for the pause.
        Task.Delay(100).Wait();
        HttpWebRequest req = WebRequest.CreateHttp("http://" + address + "/" + uri);
        req.Proxy = null;
        
            var creds = new CredentialCache
            {
                { new Uri("http://" + address + "/" + uri), "Digest", new NetworkCredential("admin", "DEVICE_PASSWORD_PLACEHOLDER") }
            };
            req.Credentials = creds;
        req.Method = "POST";
        using (StreamWriter sw = new StreamWriter(req.GetRequestStream()))
        {
            sw.Write(data);
            sw.Flush();
        }
        // Throws on a non-success status.
        WebResponse resp = req.GetResponse();
        // Closing releases the connection; the response body is never read.
        resp.Close();
     }
    public static WebRequest CreateGetRequest(string address, string uri)
    {
        Task.Delay(100).Wait();
        HttpWebRequest req = WebRequest.CreateHttp("http://" + address + "/" + uri);
        req.Proxy = null;

        var creds = new CredentialCache();
            creds.Add(new Uri("http://" + address + "/" + uri), "Digest", new NetworkCredential("admin", "DEVICE_PASSWORD_PLACEHOLDER"));
        req.Credentials = creds;

        req.Method = "GET";
        // Nothing is sent yet; the caller must call GetResponse and dispose the response.
        return req;
    }


}
