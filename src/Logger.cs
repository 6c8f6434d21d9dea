using System;
using System.IO;

namespace Lordalix.Logging
{
    public class Logger
    {
        string path;

        // without a path it writes nothing: standard output belongs to PRTG
        public Logger(string path)
        {
            this.path = path;
        }

        public void Debug(string message)
        {
            Write("DEBUG", message);
        }

        public void Error(string message)
        {
            Write("ERROR", message);
        }

        void Write(string level, string message)
        {
            if (path != null)
                File.AppendAllText(path, String.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2}{3}", DateTime.Now, level, message, Environment.NewLine));
        }
    }
}
