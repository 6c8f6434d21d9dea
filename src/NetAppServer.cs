using Lordalix.Config;
using Lordalix.Logging;
using NetApp.Manage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace NetAppOntapAPI
{
    public class NetAppServer
    {
        NaServer server;
        Logger l;

        public NetAppServer(Config config, ref Logger l)
        {
            this.l = l;
            server = new NaServer(config["Host"], config["Port"], config["HTTPS"] == 1, config["User"], config["Password"], config["Timeout"]);
        }

        public string Info()
        {
            return server.Url.GetLeftPart(UriPartial.Authority);
        }

        XElement Invoke(XElement api)
        {
            l.Debug(String.Format("Call: {0}", api.ToString(SaveOptions.DisableFormatting)));
            return server.Invoke(api);
        }

        static Dictionary<string, string> Values(XElement parent)
        {
            return parent.Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
        }

        public Dictionary<string, string> getVersion()
        {
            return Values(Invoke(new XElement("system-get-version")).Descendants("system-version-tuple").First());
        }

        public Dictionary<string, string> getAPIVersion()
        {
            return Values(Invoke(new XElement("system-get-ontapi-version")));
        }

        // an empty volume means every volume
        public Dictionary<string, string> getVolumeSnapshots(string volume)
        {
            List<XElement> snapshots = new List<XElement>();
            string tag = null;
            do
            {
                XElement results = Invoke(new XElement("snapshot-get-iter", tag == null ? null : new XElement("tag", tag)));
                snapshots.AddRange(results.Descendants("snapshot-info").Where(s => volume == "" || (string)s.Element("volume") == volume));
                tag = (string)results.Element("next-tag");
            } while (tag != null);

            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            List<long> hours = snapshots.Select(s => (now - (long)s.Element("access-time")) / 3600).ToList();
            int count = snapshots.Count;
            Dictionary<string, string> values = new Dictionary<string, string>();
            values["oldest"] = (count == 0 ? 0 : hours.Max()).ToString();
            values["latest"] = (count == 0 ? 0 : hours.Min()).ToString();
            values["total_bytes"] = (snapshots.Sum(s => (long)s.Element("total")) * 1024).ToString();
            values["count_snapshots"] = count.ToString();
            values["busy"] = (count == 0 ? 0 : snapshots.Count(s => (bool)s.Element("busy")) * 100 / count).ToString();
            return values;
        }
    }
}
