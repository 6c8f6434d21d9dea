/*
 * Talks to the filer through an NaServer built from config values and turns ONTAPI replies into
 * string dictionaries. Values sends a request with no arguments and flattens the children of the
 * first element with the given name; getVolumeSnapshots pages through snapshot-get-iter and
 * reduces the snapshots to summary figures.
 */
using Lordalix.Config;
using Lordalix.Logging;
using NetApp.Manage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace NetAppOntapAPI;

public class NetAppServer
{
    NaServer server;

    public NetAppServer(Config config, ref Logger l)
    {
        server = new NaServer(config["Host"], config["Port"], config["HTTPS"] == 1, config["User"], config["Password"], config["Timeout"]);
    }

    public string Info()
    {
        return server.Url.ToString();
    }

    Dictionary<string, string> Values(string api, string element)
    {
        // DescendantsAndSelf lets "results" match the reply root itself; First throws if no such
        // element exists.
        return server.Invoke(new XElement(api)).DescendantsAndSelf(element).First().Elements().ToDictionary(e => e.Name.LocalName, e => e.Value);
    }

    public Dictionary<string, string> getVersion()
    {
        return Values("system-get-version", "system-version-tuple");
    }

    public Dictionary<string, string> getAPIVersion()
    {
        return Values("system-get-ontapi-version", "results");
    }

    public Dictionary<string, string> getVolumeSnapshots(string volume)
    {
        List<XElement> snapshots = new();
        string tag = null;
        do
        {
            XElement results = server.Invoke(new XElement("snapshot-get-iter", tag == null ? null : new XElement("tag", tag)));
            snapshots.AddRange(results.Descendants("snapshot-info").Where(s => volume == "" || (string)s.Element("volume") == volume));
            // A reply without next-tag ends the paging loop; each later request sends the last tag
            // back.
            tag = (string)results.Element("next-tag");
        } while (tag != null);

        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        // DefaultIfEmpty supplies one 0 so Max and Min work with no snapshots; ages are whole
        // hours, so 7199 s gives 1.
        List<long> hours = snapshots.Select(s => (now - (long)s.Element("access-time")) / 3600).DefaultIfEmpty().ToList();
        Dictionary<string, string> values = new();
        values["oldest"] = hours.Max().ToString();
        values["latest"] = hours.Min().ToString();
        values["total_bytes"] = (snapshots.Sum(s => (long)s.Element("total")) * 1024).ToString();
        values["count_snapshots"] = snapshots.Count.ToString();
        // Math.Max avoids dividing by zero; 1 busy of 3 gives 33.
        values["busy"] = (snapshots.Count(s => (bool)s.Element("busy")) * 100 / Math.Max(snapshots.Count, 1)).ToString();
        return values;
    }
}
