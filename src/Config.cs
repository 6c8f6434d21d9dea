/*
 * Fills command-line settings from "--argument=value" strings. parseArguments finds each
 * argument's item in Config.Instance's list by its Argument name, lets the item's Set check and
 * store the value, and stops at the first error message; then it checks that required items have
 * values. The indexer reads a value by Name, ignoring case.
 */
using System;
using System.Collections.Generic;

namespace Lordalix.Config;

public class ConfigItem(string name, string argument, string description, bool required, bool hasValue, dynamic value = null)
{
    public string Name = name, Argument = argument, Description = description;
    public bool Required = required, HasValue = hasValue;
    public dynamic Value = value;

    /// <summary>
    /// Returns null on success, else an error message.
    /// </summary>
    public virtual string Set(string value)
    {
        Value = value;
        return null;
    }
}

public class ConfigItemInteger(string name, string argument, string description, int defaultValue)
    : ConfigItem(name, argument, description, false, true, defaultValue)
{
    public int Minimum = int.MinValue, Maximum = int.MaxValue;

    public override string Set(string value)
    {
        int number;
        // Bounds are inclusive: with Minimum 1 and Maximum 65535, both "0" and "abc" give the
        // error and leave Value unchanged.
        if (!int.TryParse(value, out number) || number < Minimum || number > Maximum)
            return String.Format("{0} must be a number from {1} to {2}", Name, Minimum, Maximum);
        Value = number;
        return null;
    }
}

public class Config
{
    public static readonly Config Instance = new();
    public List<ConfigItem> Items = new();

    public dynamic this[string name] => Items.Find(i => i.Name.ToLower() == name.ToLower()).Value;

    public bool parseArguments(string[] args, out string output)
    {
        output = null;
        foreach (string arg in args)
        {
            // Only the first '=' splits, so "--password=a=b" stores "a=b"; an argument without '='
            // that needs no value stores its own text.
            string[] parts = arg.Split('=', 2);
            ConfigItem item = Items.Find(i => "--" + i.Argument == parts[0]);
            if (item == null)
                output = "Unknown argument " + arg;
            else if (item.HasValue && parts.Length < 2)
                output = arg + " needs a value";
            else
                output = item.Set(parts[parts.Length - 1]);
            if (output != null)
                return false;
        }
        ConfigItem missing = Items.Find(i => i.Required && i.Value == null);
        if (missing != null)
            output = String.Format("Missing --{0}: {1}", missing.Argument, missing.Description);
        return missing == null;
    }
}
