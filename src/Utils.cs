/*
 * Shared helpers: a logger writing to the path in the Debug setting, and a string conversion for
 * settings.
 */
using Lordalix.Config;
using Lordalix.Logging;
using System;
using System.Globalization;

namespace NetAppUtils;

public class Utils
{
    public const string ExceptionAuthenticationError = "Login refused: wrong user or password";

    public static Logger CreateLogger(Config config)
    {
        return new Logger(config["Debug"]);
    }

    /// <summary>
    /// Parses with the invariant culture, so "1.5" reads the same on any locale; failures become a
    /// FormatException naming the setting.
    /// </summary>
    public static T Convert<T>(string value, string name)
    {
        try
        {
            return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
        catch (Exception e)
        {
            throw new FormatException(String.Format("Cannot convert {0}: '{1}'", name, value), e);
        }
    }
}
