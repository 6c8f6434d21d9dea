/*
 * Registers the sensor's command-line options, parses the arguments, queries a NetApp storage
 * server for snapshot figures and writes one PRTG result to standard output. If parsing fails, the
 * parse message is printed as an error result and the program returns. Otherwise the server's
 * version and API version are read and logged, then five snapshot values are converted and added
 * as channels. Each exception type caught by the handlers is logged and turned into its own error
 * result.
 */
using Lordalix.Config;
using Lordalix.Logging;
using Lordalix.Xml;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using NetAppOntapAPI;
using NetAppUtils;
using NetApp.Manage;

namespace Lordalix
{
    internal class SnapshotSensor
    {
        static void Main(string[] args)
        {
            Lordalix.Config.Config config = Lordalix.Config.Config.Instance;
            // Items must be registered before parseArguments runs, since parsing and the later
            // indexer lookups work from this list.
            config.Items.Add(new ConfigItem("Host", "host", "The host address of the server", true, true));
            config.Items.Add(new ConfigItem("User", "user", "The user to login", true, true));
            config.Items.Add(new ConfigItem("Password", "password", "The password for login", true, true));
            // Port defaults to 443 and is bounded to the valid TCP range 1 to 65535.
            config.Items.Add(new ConfigItemInteger("Port", "port", "The port of the server", 443) { Minimum = 1, Maximum = 65535 });
            // Stored as an integer with default 1 and turned into a boolean further down.
            config.Items.Add(new ConfigItemInteger("HTTPS", "https", "Use secure connection via HTTPS", 1));
            config.Items.Add(new ConfigItem("SensorID", "sensorid", "The ID of the sensor", true, true));
            config.Items.Add(new ConfigItemInteger("Timeout", "timeout", "Timeout limit", 60));
            config.Items.Add(new ConfigItem("UUID", "uuid", "Snapshot UUID", false, true));
            config.Items.Add(new ConfigItem("Debug", "debug", "Path to debug log", false, true));
            config.Items.Add(new ConfigItem("Cache", "cache", "Path to cache directory", false, true));

            string output;
            // On failure, output holds the message that becomes the error text of the PRTG result.
            if (!config.parseArguments(args, out output)) // parse the arguments - if it has any events a prtg exception will be printed  
            {
                // The second constructor argument is true here and in every catch block below,
                // while the success result built later passes only a message.
                Prtg prtg = new Prtg(output, true);
                Console.WriteLine(prtg);
                return;
            } // otherwise just do the main handle here            
            else
            {
                string host = config["Host"];
                string user = config["User"];
                string pass = config["Password"];
                int port = config["port"];
                string sensorid = config["sensorid"];
                int timeout = config["Timeout"];
                // The logger is created outside the try block, so a failure while creating it is
                // not handled by the catch blocks, which themselves depend on l.
                Logger l = Utils.CreateLogger(config);

                bool enable_https = Convert.ToBoolean(config["https"]);
                string uuid = null;

                // UUID is optional, so uuid stays null unless a value was supplied.
                if (config["UUID"] != null) {
                    uuid = config["UUID"];
                }

                // Initialize sensor

                try
                {
                    // For authentication if something wrong when try connect, exception would be occure, and info would be showed by prtg
                    NetAppServer storage = new NetAppServer(config, ref l);
                    l.Debug(String.Format("Server: {0}", storage.Info()));

                    // Version handling
                    Dictionary<string, string> version = storage.getVersion();
                    // The version parts are converted to integers; a conversion failure propagates
                    // to the catch blocks below.
                    int generation = Utils.Convert<int>(version["generation"], "gen");
                    int major = Utils.Convert<int>(version["major"], "major");
                    int minor = Utils.Convert<int>(version["minor"], "minor");

                    // API version handling
                    Dictionary<string, string> api_version = storage.getAPIVersion();
                    int api_major = Utils.Convert<int>(api_version["major-version"], "api_major");
                    int api_minor = Utils.Convert<int>(api_version["minor-version"], "api_minor");

                    l.Debug(String.Format("Ontapi: {0}.{1}", api_major, api_minor));

                    // The returned dictionary must contain the keys oldest, latest, total_bytes,
                    // count_snapshots and busy; a missing key throws KeyNotFoundException, which
                    // the final catch reports as "Error".
                    Dictionary<string, string> snapshots = storage.getVolumeSnapshots("");

                    // Channels are added to this result and it is printed only after all five
                    // succeed, so a failure on any value prints just an error result.
                    Prtg prtg = new Prtg("OK");

                    long oldest = Utils.Convert<long>(snapshots["oldest"], "oldest");
                    // The number is passed through as returned and tagged as a time in hours.
                    prtg.Results.Add(new Result("Oldest snapshot", oldest)
                    {
                        Unit = UnitType.TimeHours
                    });

                    long latest = Utils.Convert<long>(snapshots["latest"], "latest");
                    prtg.Results.Add(new Result("Latest snapshot", latest)
                    {
                        Unit = UnitType.TimeHours
                    });

                    // Byte totals use ulong, and Auto decimal mode lets PRTG pick how to show
                    // them.
                    ulong total_bytes = Utils.Convert<ulong>(snapshots["total_bytes"], "total_bytes");
                    prtg.Results.Add(new Result("Total bytes", total_bytes)
                    {
                        Unit = UnitType.BytesDisk, DecimalMode = DecimalModeType.Auto
                    });

                    ulong count_snapshots = Utils.Convert<ulong>(snapshots["count_snapshots"], "count_snapshots");
                    prtg.Results.Add(new Result("# snapshots", count_snapshots)
                    {
                        Unit = UnitType.Count
                    });

                    // The value read from the key "busy" is tagged as a percentage channel.
                    ulong busy_snapshots = Utils.Convert<ulong>(snapshots["busy"], "busy_snapshots");
                    prtg.Results.Add(new Result("% busy snapshots", busy_snapshots)
                    {
                        Unit = UnitType.Percent, DecimalMode = DecimalModeType.Auto
                    });

                    Console.WriteLine(prtg.ToString());

                }
                catch (System.TimeoutException e)
                {
                    // The exception message is appended directly after "Timeout" with no
                    // separator, so a message "x" yields "Timeoutx".
                    Prtg prtg = new Prtg("Timeout" + e.Message, true);

                    Console.WriteLine(prtg.ToString());
                }
                catch (NetApp.Manage.NaAuthException ex)
                {
                    // The NetApp exception handlers log the message and any inner message before
                    // reporting a short fixed error text.
                    l.Error(String.Format("Auth Error Exception: {0}", ex.Message));

                    if (ex.InnerException != null)
                        l.Error(String.Format("Auth Error Exception Inner Exception: {0}", ex.InnerException.Message));

                    Prtg prtg = new Prtg(Utils.ExceptionAuthenticationError, true);
                    Console.WriteLine(prtg.ToString());
                }
                catch (NetApp.Manage.NaApiFailedException ex)
                {
                    l.Error(String.Format("API Failed Exception: {0}", ex.Message));

                    if (ex.InnerException != null)
                        l.Error(String.Format("API Failed Exception Inner Exception: {0}", ex.InnerException.Message));

                    Prtg prtg = new Prtg("API failed", true);
                    Console.WriteLine(prtg.ToString());
                }
                catch (NetApp.Manage.NaProtocolException ex)
                {
                    l.Error(String.Format("Protocol Error Exception: {0}", ex.Message));

                    if (ex.InnerException != null)
                        l.Error(String.Format("Protocol Error Exception Inner Exception: {0}", ex.InnerException.Message));

                    Prtg prtg = new Prtg("Protocol Error", true);
                    Console.WriteLine(prtg.ToString());
                }
                catch (Exception e)
                {
                    // Catch-all for anything not matched above; it must stay last, because C#
                    // rejects a specific catch placed after a more general one.
                    l.Error(String.Format("Error Exception: {0}", e.Message));

                    if (e.InnerException != null)
                        l.Error(String.Format("Error Exception Inner Exception: {0}", e.InnerException.Message));
                    Prtg prtg = new Prtg("Error", true);
                    Console.WriteLine(prtg.ToString());
                }
            }

            // With a debugger attached, waiting for Enter keeps the console window open so the
            // printed result can be read.
            if (Debugger.IsAttached)
                Console.ReadLine();
        }
    }
}
