// Replacement for the studio's TPLib library (TPLib.Debugging.DebugManager): the developer console, running the game's [DevConsoleCommand] members from typed lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TPLib.Debugging.Console;
using UnityEngine;

namespace TPLib.Debugging
{
    /// <summary>
    /// RegisterAssemblyCommands collects every member marked [DevConsoleCommand] in the loaded assemblies.
    /// ExecuteCommand runs a typed line: the first word names the command (any case), the next words
    /// (double quotes group words) are its arguments, converted by the parameter's [StringConverter] or by
    /// the parameter's type. A property or field with no argument is reported, with one argument is set.
    /// </summary>
    public class DebugManager : TPSingleton<DebugManager>
    {
        class Command
        {
            public string Id;
            public MemberInfo Member;
            public DevConsoleCommandOptions Options;
        }

        readonly Dictionary<string, Command> commands = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);
        bool consoleVisible;

        /// <summary>Raised with the console's new visibility when it is shown or hidden.</summary>
        public static event Action<bool> DevConsoleDisplayed;

        [DevConsoleCommand("DebugMode")]
        public static bool DebugMode { get; set; }

        /// <summary>Commands marked CheatActivationRequired are refused until this is on.</summary>
        [DevConsoleCommand("CheatsActivated")]
        public static bool CheatsActivated { get; set; }

        public bool ConsoleVisible
        {
            get => consoleVisible;
            set
            {
                if (consoleVisible == value)
                    return;
                consoleVisible = value;
                DevConsoleDisplayed?.Invoke(value);
            }
        }

        public void LogDevConsole(object message) => Debug.Log("[DevConsole] " + message);

        public void LogDevConsoleWarning(object message) => Debug.LogWarning("[DevConsole] " + message);

        public void LogDevConsoleError(object message) => Debug.LogError("[DevConsole] " + message);

        /// <summary>Finds the [DevConsoleCommand] members of every loaded assembly that can hold them.</summary>
        public void RegisterAssemblyCommands()
        {
            Assembly library = typeof(DevConsoleCommandAttribute).Assembly;
            string libraryName = library.GetName().Name;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly != library && assembly.GetReferencedAssemblies().All(reference => reference.Name != libraryName))
                    continue;

                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(type => type != null).ToArray();
                }

                foreach (Type type in types)
                {
                    foreach (MemberInfo member in type.GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    {
                        DevConsoleCommandAttribute attribute = member.GetCustomAttribute<DevConsoleCommandAttribute>(false);
                        if (attribute == null)
                            continue;
                        if (commands.TryGetValue(attribute.Id, out Command existing))
                        {
                            if (existing.Member != member)
                                Debug.LogWarning($"[DevConsole] Command {attribute.Id} of {type.FullName}.{member.Name} is ignored: the id is taken by {existing.Member.DeclaringType?.FullName}.{existing.Member.Name}.");
                            continue;
                        }

                        commands.Add(attribute.Id, new Command { Id = attribute.Id, Member = member, Options = attribute.Options });
                    }
                }
            }
        }

        /// <summary>Runs one typed line. True when the command ran to its end.</summary>
        public bool ExecuteCommand(string line)
        {
            List<string> words = SplitLine(line);
            if (words.Count == 0)
                return false;

            if (!commands.TryGetValue(words[0], out Command command))
            {
                LogDevConsoleError($"Unknown command {words[0]}.");
                return false;
            }

            if ((command.Options & DevConsoleCommandOptions.CheatActivationRequired) != 0 && !CheatsActivated)
            {
                LogDevConsoleError($"Command {command.Id} requires cheats to be activated.");
                return false;
            }

            if ((command.Options & DevConsoleCommandOptions.DebugModeDependant) != 0 && !DebugMode)
            {
                LogDevConsoleError($"Command {command.Id} is only available in debug mode.");
                return false;
            }

            List<string> arguments = words.GetRange(1, words.Count - 1);
            try
            {
                return command.Member is MethodInfo method ? RunMethod(command, method, arguments) : RunValue(command, arguments);
            }
            catch (Exception e)
            {
                LogDevConsoleError($"Command {command.Id} failed: {(e as TargetInvocationException)?.InnerException ?? e}");
                return false;
            }
        }

        /// <summary>Lists the commands, except the hidden ones.</summary>
        [DevConsoleCommand("Help")]
        public static void Help()
        {
            IEnumerable<string> visible = Instance.commands.Values
                .Where(command => (command.Options & DevConsoleCommandOptions.HideInConsole) == 0 || (command.Options & DevConsoleCommandOptions.DoNotHideInDevConsole) != 0)
                .Select(command => command.Id)
                .OrderBy(id => id, StringComparer.OrdinalIgnoreCase);
            Instance.LogDevConsole(string.Join("\n", visible));
        }

        bool RunMethod(Command command, MethodInfo method, List<string> arguments)
        {
            ParameterInfo[] parameters = method.GetParameters();
            if (arguments.Count > parameters.Length)
            {
                LogDevConsoleError($"Command {command.Id} takes at most {parameters.Length} argument(s): {Usage(command.Id, parameters)}");
                return false;
            }

            object[] values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                ParameterInfo parameter = parameters[i];
                if (i < arguments.Count)
                {
                    if (!TryConvert(arguments[i], parameter.ParameterType, parameter.GetCustomAttribute<StringConverterAttribute>(), out values[i], out string error))
                    {
                        LogDevConsoleError($"Argument {parameter.Name} of {command.Id}: {error}");
                        return false;
                    }
                }
                else if (parameter.HasDefaultValue)
                {
                    values[i] = parameter.DefaultValue;
                }
                else if ((command.Options & DevConsoleCommandOptions.AcceptEmptyParameter) != 0)
                {
                    values[i] = parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null;
                }
                else
                {
                    LogDevConsoleError($"Command {command.Id} lacks argument {parameter.Name}: {Usage(command.Id, parameters)}");
                    return false;
                }
            }

            foreach (object target in Targets(command, method.IsStatic))
            {
                object result = method.Invoke(target, values);
                if (method.ReturnType != typeof(void) && (command.Options & DevConsoleCommandOptions.NO_REPORT) == 0)
                    LogDevConsole($"{command.Id} => {Describe(result)}");
            }
            return true;
        }

        bool RunValue(Command command, List<string> arguments)
        {
            PropertyInfo property = command.Member as PropertyInfo;
            FieldInfo field = command.Member as FieldInfo;
            Type valueType = property?.PropertyType ?? field?.FieldType;
            if (valueType == null)
            {
                LogDevConsoleError($"Command {command.Id} can't be run.");
                return false;
            }

            bool isStatic = property != null ? (property.GetMethod ?? property.SetMethod).IsStatic : field.IsStatic;
            if (arguments.Count > 1)
            {
                LogDevConsoleError($"Command {command.Id} takes one value at most.");
                return false;
            }

            object value = null;
            if (arguments.Count == 1)
            {
                if (property != null && !property.CanWrite || field != null && (field.IsInitOnly || field.IsLiteral))
                {
                    LogDevConsoleError($"Command {command.Id} is read-only.");
                    return false;
                }

                if (!TryConvert(arguments[0], valueType, command.Member.GetCustomAttribute<StringConverterAttribute>(), out value, out string error))
                {
                    LogDevConsoleError($"Value of {command.Id}: {error}");
                    return false;
                }
            }

            foreach (object target in Targets(command, isStatic))
            {
                if (arguments.Count == 1)
                {
                    if (property != null)
                        property.SetValue(target, value);
                    else
                        field.SetValue(target, value);
                }

                if ((command.Options & DevConsoleCommandOptions.NO_REPORT) == 0)
                    LogDevConsole($"{command.Id} = {Describe(property != null ? property.GetValue(target) : field.GetValue(target))}");
            }
            return true;
        }

        /// <summary>Null for a static member; else every live object of the member's type.</summary>
        IEnumerable<object> Targets(Command command, bool isStatic)
        {
            if (isStatic)
                return new object[] { null };

            Type type = command.Member.DeclaringType;
            UnityEngine.Object[] found = typeof(UnityEngine.Object).IsAssignableFrom(type) ? UnityEngine.Object.FindObjectsOfType(type) : Array.Empty<UnityEngine.Object>();
            if (found.Length == 0)
                LogDevConsoleError($"Command {command.Id} needs a live {type?.Name}, and there is none.");
            return found;
        }

        static bool TryConvert(string text, Type type, StringConverterAttribute converterAttribute, out object value, out string error)
        {
            error = null;
            if (converterAttribute != null)
            {
                StringConverter converter = (StringConverter)Activator.CreateInstance(converterAttribute.ConverterType);
                return converter.TryConvert(text, out value, out error);
            }

            Type target = Nullable.GetUnderlyingType(type) ?? type;
            value = null;
            try
            {
                if (target == typeof(string))
                    value = text;
                else if (target == typeof(bool))
                    value = text == "1" || (text != "0" && bool.Parse(text));
                else if (target.IsEnum)
                {
                    if (!Enum.TryParse(target, text, true, out value) || !Enum.IsDefined(target, value) && !target.IsDefined(typeof(FlagsAttribute), false))
                        throw new FormatException($"'{text}' is not one of: {string.Join(", ", Enum.GetNames(target))}.");
                }
                else if (target == typeof(float) || target == typeof(double))
                    value = Convert.ChangeType(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), target, CultureInfo.InvariantCulture);
                else
                    value = Convert.ChangeType(text, target, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                error = e is FormatException && e.Message.StartsWith("'") ? e.Message : $"'{text}' is not a {target.Name}.";
                return false;
            }
        }

        static string Usage(string id, ParameterInfo[] parameters)
            => id + string.Concat(parameters.Select(parameter => parameter.HasDefaultValue ? $" [{parameter.Name}]" : $" <{parameter.Name}>"));

        static string Describe(object value)
            => value == null ? "null" : value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();

        /// <summary>Words separated by white space; double quotes keep the words between them together.</summary>
        static List<string> SplitLine(string line)
        {
            List<string> words = new List<string>();
            if (string.IsNullOrWhiteSpace(line))
                return words;

            StringBuilder word = new StringBuilder();
            bool quoted = false, started = false;
            foreach (char c in line)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    started = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (started)
                        words.Add(word.ToString());
                    word.Clear();
                    started = false;
                }
                else
                {
                    word.Append(c);
                    started = true;
                }
            }

            if (started)
                words.Add(word.ToString());
            return words;
        }
    }
}
