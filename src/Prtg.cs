using System.Collections.Generic;
using System.Xml.Linq;

namespace Lordalix.Xml
{
    public enum UnitType { TimeHours, BytesDisk, Count, Percent }

    public enum DecimalModeType { Auto }

    public class Result
    {
        public string Channel;
        public decimal Value;
        public UnitType? Unit;
        public DecimalModeType? DecimalMode;

        public Result(string channel, decimal value)
        {
            Channel = channel;
            Value = value;
        }
    }

    public class Prtg
    {
        public List<Result> Results = new List<Result>();
        string text;
        bool error;

        public Prtg(string text, bool error = false)
        {
            this.text = text;
            this.error = error;
        }

        public override string ToString()
        {
            XElement prtg = new XElement("prtg");
            foreach (Result r in Results)
                prtg.Add(new XElement("result", new XElement("channel", r.Channel), new XElement("value", r.Value),
                    r.Unit == null ? null : new XElement("unit", r.Unit),
                    r.DecimalMode == null ? null : new XElement("decimalmode", r.DecimalMode)));
            if (error)
                prtg.Add(new XElement("error", 1));
            prtg.Add(new XElement("text", text));
            return prtg.ToString();
        }
    }
}
