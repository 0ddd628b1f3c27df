/*
 * Parses the process command line once, on first use, into a case-insensitive map of -key=value
 * pairs. GetArg reads values from that map and converts them.
 */
using System;
using System.Collections.Generic;

namespace QuaviBex
{
    public static class CommandLineArgs
    {
        static readonly Dictionary<string, string> arguments;

        static CommandLineArgs()
        {
            arguments = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);
            // The line is split on plain spaces, and the loop starts at 1 to skip the first token,
            // the program.
            var args = Environment.CommandLine.Split(' ');

            for (int i = 1; i < args.Length; i++)
            {
                string arg = args[i];

                if (arg.StartsWith("-") && arg.Contains("=") && !arg.StartsWith("-=") && !arg.EndsWith("="))
                {
                    // For -size=10, index is 5, key is size and value is 10. Only the first =
                    // splits, so any later ones stay in the value.
                    int index = arg.IndexOf('=');
                    string key = arg.Substring(1, index - 1);
                    string value = arg.Substring(index + 1);
                    // A repeated key keeps the last value given.
                    arguments[key] = value;
                }
            }
        }

        public static T GetArg<T>(string argument, T defaultValue)
        {
            string value;

            if (!arguments.TryGetValue(argument, out value))
                return defaultValue;

            return (T)Convert.ChangeType(value, typeof(T));
        }
    }
}
