// Stand-in for NetApp's Manageability SDK (ManageOntap.dll, namespace NetApp.Manage), which no
// registry serves: only what the sensor calls, written from its callers. It posts one ONTAPI call.
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace NetApp.Manage
{
    public class NaAuthException : Exception
    {
        public NaAuthException(string message) : base(message) { }
    }

    public class NaApiFailedException : Exception
    {
        public NaApiFailedException(string message) : base(message) { }
    }

    public class NaProtocolException : Exception
    {
        public NaProtocolException(string message, Exception inner = null) : base(message, inner) { }
    }

    public class NaServer
    {
        static readonly XNamespace ns = "http://www.netapp.com/filer/admin";
        public Uri Url;
        HttpClient client = new HttpClient();

        public NaServer(string host, int port, bool https, string user, string password, int timeout)
        {
            Url = new Uri(String.Format("{0}://{1}:{2}/servlets/netapp.servlets.admin.XMLrequest_filer", https ? "https" : "http", host, port));
            client.Timeout = TimeSpan.FromSeconds(timeout);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
        }

        // api and its children are written in ONTAPI's namespace; the results come back without it
        public XElement Invoke(XElement api)
        {
            foreach (XElement e in api.DescendantsAndSelf())
                e.Name = ns + e.Name.LocalName;
            XElement request = new XElement(ns + "netapp", new XAttribute("version", "1.20"), api);
            HttpResponseMessage response;
            try
            {
                response = client.PostAsync(Url, new StringContent(request.ToString(SaveOptions.DisableFormatting), Encoding.UTF8, "text/xml")).GetAwaiter().GetResult();
            }
            catch (TaskCanceledException)
            {
                throw new TimeoutException(String.Format(": no answer from {0} within {1} s", Url.Authority, client.Timeout.TotalSeconds));
            }
            catch (HttpRequestException e)
            {
                throw new NaProtocolException(e.Message, e);
            }
            if (response.StatusCode == HttpStatusCode.Unauthorized)
                throw new NaAuthException("HTTP 401: the user or password is refused");
            if (!response.IsSuccessStatusCode)
                throw new NaProtocolException(String.Format("HTTP {0}", (int)response.StatusCode));

            XElement results = null;
            try
            {
                results = XElement.Parse(response.Content.ReadAsStringAsync().Result).Element(ns + "results");
            }
            catch (XmlException) { }
            if (results == null)
                throw new NaProtocolException("The answer is not ONTAPI XML");
            if ((string)results.Attribute("status") == "failed")
                throw new NaApiFailedException((string)results.Attribute("reason"));
            foreach (XElement e in results.DescendantsAndSelf())
                e.Name = e.Name.LocalName;
            return results;
        }
    }
}
