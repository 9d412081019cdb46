// Stand-in for the Opencoding debug console's attributes (Opencoding.CommandHandlerSystem): a method marked
// [CommandHandler] is a console command; [Autocomplete] names the static method that suggests values for a
// parameter.
using System;

namespace Opencoding.CommandHandlerSystem
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandHandlerAttribute : Attribute
    {
        /// <summary>The command typed in the console; the method's name when not set.</summary>
        public string Name { get; set; }

        public string Description { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter)]
    public class AutocompleteAttribute : Attribute
    {
        public AutocompleteAttribute(Type type, string methodName)
        {
            Type = type;
            MethodName = methodName;
        }

        public Type Type { get; private set; }

        public string MethodName { get; private set; }
    }
}
