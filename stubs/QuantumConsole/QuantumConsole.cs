// Stand-in for Quantum Console (QFSW.QC), the in-game developer console: [Command] marks a method or property as a console
// command. There is no console window: opening and closing raise the console's events, and a typed line runs the command
// that its first word names, with the rest as its arguments, and logs the result.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;
using Object = UnityEngine.Object;

namespace QFSW.QC
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
    public class CommandAttribute : Attribute
    {
        public string Alias { get; }
        public string Description { get; }

        /// <summary>A command named after its member.</summary>
        public CommandAttribute() { }

        public CommandAttribute(string alias, string description = "")
        {
            Alias = alias;
            Description = description;
        }
    }

    public class QuantumConsole : MonoBehaviour
    {
        const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly;
        static ILookup<string, MemberInfo> commands;
        bool isActive;

        public event Action OnActivate;
        public event Action OnDeactivate;

        /// <summary>Runs a line typed into the console: words, or "quoted strings"; the first names the command.</summary>
        public void InvokeCommand(string commandString)
        {
            var words = Regex.Matches(commandString, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
            if (words.Length == 0) return;
            var name = words[0];
            var args = words.Skip(1).ToArray();
            var found = Commands()[name].ToList();
            if (found.Count == 0)
            {
                Debug.LogWarning($"No command named {name}.");
                return;
            }
            var member = found.FirstOrDefault(m => Takes(m, args.Length));
            if (member == null)
            {
                Debug.LogWarning($"{name} does not take {args.Length} argument(s).");
                return;
            }
            var method = member as MethodInfo;
            var property = member as PropertyInfo;
            var parameters = method?.GetParameters();
            var values = new object[method != null ? parameters.Length : args.Length];
            for (var i = 0; i < values.Length; i++)
            {
                var type = method != null ? parameters[i].ParameterType : property.PropertyType;
                if (i >= args.Length) values[i] = parameters[i].DefaultValue;
                else if (!TryConvert(args[i], type, out values[i]))
                {
                    Debug.LogWarning($"{name}: '{args[i]}' can't be read as {type.Name}.");
                    return;
                }
            }
            var targets = (method ?? property.GetMethod ?? property.SetMethod).IsStatic ? new object[] { null } : Instances(member.DeclaringType).ToArray();
            if (targets.Length == 0) Debug.LogWarning($"{name}: no active {member.DeclaringType.Name} to run it on.");
            foreach (var target in targets)
            {
                try
                {
                    if (property != null)
                    {
                        if (values.Length == 0) Debug.Log(property.GetValue(target));
                        else property.SetValue(target, values[0]);
                    }
                    else Show(method.Invoke(target, values), method.ReturnType);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            }
        }

        public void Toggle()
        {
            isActive = !isActive;
            (isActive ? OnActivate : OnDeactivate)?.Invoke();
        }

        // every [Command] method and property of the loaded assemblies, by its name
        static ILookup<string, MemberInfo> Commands()
        {
            var own = typeof(CommandAttribute).Assembly;
            return commands ??= AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == own || a.GetReferencedAssemblies().Any(n => n.Name == own.GetName().Name))
                .SelectMany(Types).SelectMany(t => t.GetMembers(Members))
                .Where(m => m is MethodInfo method && !method.ContainsGenericParameters || m is PropertyInfo)
                .SelectMany(m => m.GetCustomAttributes<CommandAttribute>().Select(c => (Alias: c.Alias ?? m.Name, m)))
                .ToLookup(c => c.Alias, c => c.m);
        }

        static IEnumerable<Type> Types(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        // a method takes its parameters less those with defaults; a property is read without an argument, set with one
        static bool Takes(MemberInfo member, int count)
        {
            if (member is PropertyInfo property) return count == 0 ? property.GetMethod != null : count == 1 && property.SetMethod != null;
            var parameters = ((MethodInfo)member).GetParameters();
            return count <= parameters.Length && parameters.Skip(count).All(p => p.HasDefaultValue);
        }

        static bool TryConvert(string text, Type type, out object value)
        {
            value = null;
            try
            {
                value = type == typeof(string) ? text
                    : type.IsEnum ? Enum.Parse(type, text, true)
                    : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException || e is ArgumentException)
            {
                return false;
            }
        }

        // the objects an instance command runs on: the active ones of its type, or for a plain object the one that the
        // game reaches through a static property of its type or of an interface that it implements
        static IEnumerable<object> Instances(Type type)
        {
            if (typeof(Object).IsAssignableFrom(type)) return Object.FindObjectsOfType(type);
            return Types(type.Assembly).Where(t => !t.ContainsGenericParameters)
                .SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly))
                .Where(p => p.GetMethod != null && (p.PropertyType == type || p.PropertyType.IsInterface && p.PropertyType.IsAssignableFrom(type)))
                .Select(p =>
                {
                    try { return p.GetValue(null); }
                    catch (TargetInvocationException) { return null; }
                })
                .Where(type.IsInstanceOfType).Distinct().ToList();
        }

        // a result is logged; an awaitable one (Task, Task<T>, UniTask...) once it completes
        static void Show(object result, Type type)
        {
            var getAwaiter = type.GetMethod("GetAwaiter", Type.EmptyTypes);
            if (getAwaiter == null || result == null)
            {
                if (type != typeof(void)) Debug.Log(result);
                return;
            }
            var awaiter = getAwaiter.Invoke(result, null);
            var getResult = getAwaiter.ReturnType.GetMethod("GetResult", Type.EmptyTypes);
            ((INotifyCompletion)awaiter).OnCompleted(() =>
            {
                try
                {
                    var value = getResult.Invoke(awaiter, null);
                    if (getResult.ReturnType != typeof(void)) Debug.Log(value);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
            });
        }
    }
}
