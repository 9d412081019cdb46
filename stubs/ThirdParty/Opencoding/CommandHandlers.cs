// Stand-in for the Opencoding debug console's command registry (Opencoding.CommandHandlerSystem.CommandHandlers).
// RegisterCommandHandlers finds an object's [CommandHandler] methods by reflection; RunCommand runs a typed
// command line: the command name, then its arguments (blank-separated, "quoted" when they hold blanks),
// converted to the method's parameter types. Messages go to the standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Opencoding.CommandHandlerSystem
{
    public static class CommandHandlers
    {
        private const BindingFlags HandlerFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public |
                                                  BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<string, Handler> _handlers =
            new Dictionary<string, Handler>(StringComparer.OrdinalIgnoreCase);

        private class Handler
        {
            public object Target;
            public MethodInfo Method;
            public string Description;
        }

        /// <summary>
        /// Registers the [CommandHandler] methods of target's class and its base classes. A command name
        /// registered again is taken over by the newest object.
        /// </summary>
        public static void RegisterCommandHandlers(object target)
        {
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(HandlerFlags))
                {
                    var attribute = method.GetCustomAttribute<CommandHandlerAttribute>(false);
                    if (attribute == null)
                    {
                        continue;
                    }
                    string name = attribute.Name ?? method.Name;
                    // An override in a derived class was met first and wins.
                    if (!seen.Add(name))
                    {
                        continue;
                    }
                    lock (_handlers)
                    {
                        _handlers[name] = new Handler
                        {
                            Target = method.IsStatic ? null : target,
                            Method = method,
                            Description = attribute.Description
                        };
                    }
                }
            }
        }

        /// <summary>
        /// Runs one command line. False, with a message, when the command is unknown, its object was
        /// destroyed, the arguments don't fit or the command threw; "help" lists the commands.
        /// </summary>
        public static bool RunCommand(string line)
        {
            List<string> words = Split(line);
            if (words.Count == 0)
            {
                return false;
            }
            Handler handler;
            lock (_handlers)
            {
                if (string.Equals(words[0], "help", StringComparison.OrdinalIgnoreCase))
                {
                    foreach (var pair in _handlers.OrderBy(p => p.Key, StringComparer.OrdinalIgnoreCase))
                    {
                        Console.WriteLine(Usage(pair.Key, pair.Value.Method) + " - " + pair.Value.Description);
                    }
                    return true;
                }
                if (!_handlers.TryGetValue(words[0], out handler) || IsDestroyed(handler.Target))
                {
                    Console.WriteLine("Unknown command: " + words[0]);
                    return false;
                }
            }

            ParameterInfo[] parameters = handler.Method.GetParameters();
            var arguments = new object[parameters.Length];
            if (words.Count - 1 > parameters.Length)
            {
                Console.WriteLine("Usage: " + Usage(words[0], handler.Method));
                return false;
            }
            for (int i = 0; i < parameters.Length; i++)
            {
                if (i + 1 < words.Count)
                {
                    try
                    {
                        arguments[i] = Convert(words[i + 1], parameters[i].ParameterType);
                    }
                    catch (Exception e) when (e is FormatException || e is InvalidCastException ||
                                              e is OverflowException || e is ArgumentException)
                    {
                        Console.WriteLine("Bad value for " + parameters[i].Name + ": " + words[i + 1]);
                        Console.WriteLine("Usage: " + Usage(words[0], handler.Method));
                        return false;
                    }
                }
                else if (parameters[i].HasDefaultValue)
                {
                    arguments[i] = parameters[i].DefaultValue;
                }
                else
                {
                    Console.WriteLine("Usage: " + Usage(words[0], handler.Method));
                    return false;
                }
            }

            try
            {
                handler.Method.Invoke(handler.Target, arguments);
                return true;
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("Command " + words[0] + " failed: " + e.InnerException);
                return false;
            }
        }

        private static bool IsDestroyed(object target)
        {
            var engineObject = target as UnityEngine.Object;
            // A destroyed engine object compares equal to null although the reference is still there.
            return (object)engineObject != null && engineObject == null;
        }

        private static object Convert(string word, Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type);
            if (underlying != null)
            {
                if (string.Equals(word, "null", StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
                type = underlying;
            }
            if (type == typeof(string))
            {
                return word;
            }
            if (type == typeof(bool))
            {
                switch (word.ToLowerInvariant())
                {
                    case "1":
                    case "yes":
                        return true;
                    case "0":
                    case "no":
                        return false;
                }
                return bool.Parse(word);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, word, true);
            }
            return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
        }

        private static string Usage(string name, MethodInfo method)
        {
            return name + string.Concat(method.GetParameters().Select(p =>
                p.HasDefaultValue ? " [" + p.Name + "]" : " " + p.Name));
        }

        /// <summary>Splits at blanks; double quotes group blanks into one word and are dropped.</summary>
        private static List<string> Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool inWord = false;
            bool quoted = false;
            foreach (char c in line ?? string.Empty)
            {
                if (quoted)
                {
                    if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        word.Append(c);
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                    inWord = true;
                }
                else if (char.IsWhiteSpace(c))
                {
                    if (inWord)
                    {
                        words.Add(word.ToString());
                        word.Clear();
                        inWord = false;
                    }
                }
                else
                {
                    word.Append(c);
                    inWord = true;
                }
            }
            if (inWord)
            {
                words.Add(word.ToString());
            }
            return words;
        }
    }
}
