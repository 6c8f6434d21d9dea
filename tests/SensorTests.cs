/*
 * Runs the built sensor as a dotnet process against fixture servers and checks the PRTG XML it
 * prints and its debug log.
 */
using NetAppUtils;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

// .ci/run serves stubs/filer.xml on 18443, <filer/> on 18444
public class SensorTests
{
    /// <summary>
    /// Ends with "--password=" so each case appends its own password.
    /// </summary>
    const string Filer = "--host=127.0.0.1 --port=18443 --https=0 --user=admin --sensorid=1 --password=";

    static XElement Run(string args)
    {
        // Emptied first so the log checks see only this run.
        File.WriteAllText("log.txt", "");
        Process sensor = Process.Start(new ProcessStartInfo("dotnet", "SnapshotSensor.dll --debug=log.txt " + args) { RedirectStandardOutput = true });
        return XElement.Parse(sensor.StandardOutput.ReadToEnd());
    }

    [Fact]
    public void ReportsSnapshotChannels()
    {
        XElement prtg = Run(Filer + "secret");
        var values = prtg.Elements("result").ToDictionary(r => (string)r.Element("channel"), r => (long)r.Element("value"));
        Assert.Equal("OK", (string)prtg.Element("text"));
        // Ages move with the clock, so only their 48-hour gap is fixed.
        Assert.Equal(48, values["Oldest snapshot"] - values["Latest snapshot"]);
        // Summed snapshot totals of 6144, times 1024 in getVolumeSnapshots.
        Assert.Equal(6291456, values["Total bytes"]);
        Assert.Equal(3, values["# snapshots"]);
        // One busy of three: 100 / 3 truncates to 33.
        Assert.Equal(33, values["% busy snapshots"]);
        Assert.Contains("Ontapi: 1.180", File.ReadAllText("log.txt"));
    }

    [Theory]
    [InlineData("--user=admin", "Missing --host: The host address of the server", "")]
    [InlineData(Filer + "secret --port=0", "Port must be a number from 1 to 65535", "")]
    [InlineData(Filer + "secret --color=red", "Unknown argument --color=red", "")]
    [InlineData(Filer + "secret --uuid", "--uuid needs a value", "")]
    [InlineData(Filer + "wrong", Utils.ExceptionAuthenticationError, "Auth Error")]
    [InlineData(Filer + "secret --port=1", "Protocol Error", "Connection refused")]
    [InlineData(Filer + "secret --port=18444", "API failed", "Unable to find API")]
    public void ReportsErrors(string args, string text, string logged)
    {
        // An empty logged string is contained in any log, so those cases check only the printed
        // output.
        XElement prtg = Run(args);
        Assert.Equal("1", (string)prtg.Element("error"));
        Assert.Equal(text, (string)prtg.Element("text"));
        Assert.Contains(logged, File.ReadAllText("log.txt"));
    }
}
