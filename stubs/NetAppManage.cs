// Stand-in for NetApp's Manageability SDK (ManageOntap.dll), which no registry serves: what the sensor calls.
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace NetApp.Manage;

public class NaAuthException() : Exception("HTTP 401: user or password refused");

public class NaApiFailedException(string message) : Exception(message);

public class NaProtocolException(string message) : Exception(message);

public class NaServer(string host, int port, bool https, string user, string password, int timeout)
{
    const string xmlns = " xmlns=\"http://www.netapp.com/filer/admin\"";
    public Uri Url = new Uri(String.Format("{0}://{1}:{2}/servlets/netapp.servlets.admin.XMLrequest_filer", https ? "https" : "http", host, port));
    HttpClient client = new HttpClient
    {
        Timeout = TimeSpan.FromSeconds(timeout),
        DefaultRequestHeaders = { Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password))) }
    };

    public XElement Invoke(XElement api)
    {
        try
        {
            HttpResponseMessage response = client.PostAsync(Url, new StringContent(String.Format("<netapp version=\"1.20\"{0}>{1}</netapp>", xmlns, api), Encoding.UTF8, "text/xml")).GetAwaiter().GetResult();
            if (response.StatusCode == HttpStatusCode.Unauthorized)
                throw new NaAuthException();
            string answer = response.EnsureSuccessStatusCode().Content.ReadAsStringAsync().Result;
            XElement results = XElement.Parse(answer.Replace(xmlns, "")).Element("results") ?? throw new NaProtocolException("Not ONTAPI");
            if ((string)results.Attribute("status") == "failed")
                throw new NaApiFailedException((string)results.Attribute("reason"));
            return results;
        }
        catch (OperationCanceledException)
        {
            throw new TimeoutException(": no answer in " + client.Timeout);
        }
        catch (Exception e) when (e is HttpRequestException || e is XmlException)
        {
            throw new NaProtocolException(e.Message);
        }
    }
}
