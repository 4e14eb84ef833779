// Stand-in for Quantum Console (QFSW.QC), the in-game developer console: [Command] marks a static method or property as a
// console command, and a command line given to the console runs it with its arguments converted to the parameter types.
// There is no console window: opening and closing only raise the console's events.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using UnityEngine;

namespace QFSW.QC
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
    public class CommandAttribute : Attribute
    {
        public string Alias { get; }
        public string Description { get; }

        public CommandAttribute(string alias, string description = "")
        {
            Alias = alias;
            Description = description;
        }
    }

    public class QuantumConsole : MonoBehaviour
    {
        const BindingFlags StaticMembers = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static Dictionary<string, List<MemberInfo>> commands;

        bool isActive;

        public event Action OnActivate;
        public event Action OnDeactivate;

        public void Toggle()
        {
            isActive = !isActive;
            (isActive ? OnActivate : OnDeactivate)?.Invoke();
        }

        /// <summary>
        /// Runs one command line: the command's name, then its arguments separated by spaces ("quoted" for one with
        /// spaces). A property command reads with no argument and sets with one. Returns what the command returns.
        /// </summary>
        public object InvokeCommand(string commandLine)
        {
            var words = Split(commandLine);
            if (words.Count == 0)
                throw new ArgumentException("No command given.");
            var args = words.Skip(1).ToArray();
            if (!Commands().TryGetValue(words[0], out var members))
                throw new ArgumentException($"No command '{words[0]}'.");
            foreach (var member in members)
                try
                {
                    switch (member)
                    {
                        case PropertyInfo property when args.Length == 0 && property.CanRead:
                            return property.GetValue(null);
                        case PropertyInfo property when args.Length == 1 && property.CanWrite:
                            property.SetValue(null, Convert(args[0], property.PropertyType));
                            return null;
                        case MethodInfo method when Fits(method, args.Length):
                            var parameters = method.GetParameters();
                            var values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue);
                            return method.Invoke(null, values.ToArray());
                    }
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            throw new ArgumentException($"Command '{words[0]}' does not take {args.Length} arguments.");
        }

        static bool Fits(MethodInfo method, int argCount)
        {
            var parameters = method.GetParameters();
            return argCount <= parameters.Length && parameters.Skip(argCount).All(p => p.HasDefaultValue);
        }

        static object Convert(string value, Type type)
        {
            if (type == typeof(string))
                return value;
            if (type.IsEnum)
                return Enum.Parse(type, value, true);
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        static List<string> Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, inWord = false;
            foreach (var c in line ?? "")
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    inWord = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (inWord)
                        words.Add(word.ToString());
                    word.Clear();
                    inWord = false;
                }
                else
                {
                    word.Append(c);
                    inWord = true;
                }
            }
            if (inWord)
                words.Add(word.ToString());
            return words;
        }

        /// <summary>Every static method and property marked [Command] in the loaded assemblies, by command name.</summary>
        static Dictionary<string, List<MemberInfo>> Commands()
        {
            if (commands != null)
                return commands;
            commands = new Dictionary<string, List<MemberInfo>>();
            var own = typeof(CommandAttribute).Assembly.GetName().Name;
            var users = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == own));
            foreach (var assembly in users)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                foreach (var member in types.SelectMany(t => t.GetMethods(StaticMembers).Cast<MemberInfo>().Concat(t.GetProperties(StaticMembers))))
                    foreach (var command in member.GetCustomAttributes<CommandAttribute>())
                    {
                        if (!commands.TryGetValue(command.Alias, out var list))
                            commands[command.Alias] = list = new List<MemberInfo>();
                        list.Add(member);
                    }
            }
            return commands;
        }
    }
}
