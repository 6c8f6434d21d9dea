/*
 * Appends lines holding a local sortable timestamp, the level and the message to the file at path;
 * with a null path it writes nothing.
 */
using System;
using System.IO;

namespace Lordalix.Logging;

public class Logger(string path)
{
    public void Debug(string message)
    {
        Error(message, "DEBUG");
    }

    public void Error(string message, string level = "ERROR")
    {
        if (path != null)
            File.AppendAllText(path, String.Format("{0:s} {1} {2}\n", DateTime.Now, level, message));
    }
}
