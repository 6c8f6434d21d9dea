/*
 * Renders sensor results as PRTG-style XML: a prtg root with one result per Result, then an error
 * flag if set, then the text.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Lordalix.Xml;

public enum UnitType { TimeHours, BytesDisk, Count, Percent }

public enum DecimalModeType { Auto }

public class Result(string channel, decimal value)
{
    public string Channel = channel;
    public decimal Value = value;
    public UnitType Unit;
    public DecimalModeType? DecimalMode;
}

public class Prtg(string text, bool error = false)
{
    public List<Result> Results = new();

    public override string ToString()
    {
        XElement prtg = new XElement("prtg");
        // A null DecimalMode adds nothing, since XElement skips null content, so decimalmode
        // appears only when set.
        foreach (Result r in Results)
            prtg.Add(new XElement("result", new XElement("channel", r.Channel), new XElement("value", r.Value),
                new XElement("unit", r.Unit), r.DecimalMode == null ? null : new XElement("decimalmode", r.DecimalMode)));
        if (error)
            prtg.Add(new XElement("error", 1));
        prtg.Add(new XElement("text", text));
        return prtg.ToString();
    }
}
