using System;
using System.Collections.Generic;
using System.Globalization;

namespace Lordalix.Config
{
    public class ConfigItem
    {
        public string Name, Argument, Description;
        public bool Required, HasValue;
        protected string value;

        public ConfigItem(string name, string argument, string description, bool required, bool hasValue)
        {
            Name = name;
            Argument = argument;
            Description = description;
            Required = required;
            HasValue = hasValue;
        }

        public virtual dynamic Value
        {
            get { return value; }
        }

        // returns why the value is refused, or null
        public virtual string Set(string value)
        {
            this.value = value;
            return null;
        }
    }

    public class ConfigItemInteger : ConfigItem
    {
        public int Minimum = int.MinValue, Maximum = int.MaxValue;
        int number;

        public ConfigItemInteger(string name, string argument, string description, int defaultValue)
            : base(name, argument, description, false, true)
        {
            number = defaultValue;
        }

        public override dynamic Value
        {
            get { return number; }
        }

        public override string Set(string value)
        {
            if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number) || number < Minimum || number > Maximum)
                return String.Format("{0} must be a number from {1} to {2}, not '{3}'", Name, Minimum, Maximum, value);
            return null;
        }
    }

    public class Config
    {
        public static readonly Config Instance = new Config();
        public List<ConfigItem> Items = new List<ConfigItem>();

        public dynamic this[string name]
        {
            get { return Items.Find(i => String.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase)).Value; }
        }

        public bool parseArguments(string[] args, out string output)
        {
            output = null;
            foreach (string arg in args)
            {
                string[] parts = arg.Split(new char[] { '=' }, 2);
                ConfigItem item = Items.Find(i => "--" + i.Argument == parts[0]);
                if (item == null)
                    output = String.Format("Unknown argument: {0}", arg);
                else if (item.HasValue && parts.Length < 2)
                    output = String.Format("The argument {0} needs a value: {0}=VALUE", parts[0]);
                else
                    output = item.Set(parts[parts.Length - 1]);
                if (output != null)
                    return false;
            }

            ConfigItem missing = Items.Find(i => i.Required && i.Value == null);
            if (missing != null)
            {
                output = String.Format("Missing argument --{0}: {1}", missing.Argument, missing.Description);
                return false;
            }
            return true;
        }
    }
}
