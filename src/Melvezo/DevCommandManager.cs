/*
 * Collects methods marked with DevCommandAttribute from objects through reflection, turns each
 * into a named command with a bound delegate, and runs them from text command lines, dispatcher
 * messages or bound keys. RegisterMethods builds CommandInfo metadata once per runtime type in
 * CreateClassInfo and binds a delegate to the given object. Register then adds the command to
 * Commands, hooks an InputModule key if one is requested, and announces public commands with a
 * CommandAdded message. Execute splits a line, finds the command by name and calls Invoke, which
 * converts the string arguments to the parameter types and calls the delegate. The
 * ExecuteCommandLineCall and RefreshCall handlers only take effect after Initialize, and
 * UnregisterMethods only works for types that an earlier RegisterMethods has cached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// Holds every registered command in one flat list; name lookup, key dispatch and refresh all
    /// walk that list in registration order.
    /// </summary>
    public class DevCommandManager
    {
        /// <summary>
        /// Read by FindCommand on every lookup rather than at registration, so changing it later
        /// changes which names match and which names count as duplicates.
        /// </summary>
        private bool commandInsensitive;
        public bool CommandInsensitive
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return commandInsensitive; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { commandInsensitive = value; }
        }

        /// <summary>
        /// KeyBind를 활성화합니다.
        /// </summary>
        private bool useKeyBind;
        public bool UseKeyBind
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return useKeyBind; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { useKeyBind = value; }
        }

        /// <summary>
        /// ClickBind를 활성화합니다.
        /// </summary>
        private bool useClickBind;
        public bool UseClickBind
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return useClickBind; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { useClickBind = value; }
        }


        /// <summary>
        /// Registered commands in the order they were added. Register appends to it and Unregister
        /// removes by reference.
        /// </summary>
        public List<Command> Commands = new List<Command>();
        /// <summary>
        /// Per-type cache of reflected command metadata. It is filled by CreateClassInfo and read
        /// by both RegisterMethods and UnregisterMethods, so a type's methods are scanned only
        /// once.
        /// </summary>
        private Dictionary<Type, ClassInfo> classInfoes = new Dictionary<Type, ClassInfo>();

        /// <summary>
        /// Single reused message instances. Each dispatch overwrites their fields, so a receiver
        /// sees only the latest command's values once the next dispatch happens.
        /// </summary>
        private CommandAdded addedMsg = new CommandAdded();
        private CommandRemoved removedMsg = new CommandRemoved();
        private Action<InputModule.KeyDowned> keyHandler;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DevCommandManager()
        {
            // One delegate instance, so the key handlers registered per command can be removed again.
            keyHandler = KeyHandler;
        }


        /// <summary>
        /// Registers this object's [Handler] methods with the dispatcher, which is what lets
        /// ExecuteCommandLineCall and RefreshCall messages reach the handlers below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize()
        {
            GameSystem.Dispatcher.RegisterMethods(this, null, false);
        }

        /// <summary>
        /// Unregisters the message handlers and drops both the type cache and the command list.
        /// After this, UnregisterMethods for a previously registered type logs "Type never
        /// registered".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Cleanup()
        {
            GameSystem.Dispatcher.UnregisterMethods(this, null, false);
            classInfoes.Clear();
            Commands.Clear();
        }

        /// <summary>
        /// Returns false for an empty line or an unknown name. Once a command is found it returns
        /// true, even if argument conversion or the call itself then fails, since the bool from
        /// Invoke is not used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Execute(string commandline)
        {
            // Args[0] is the command name and the remaining entries are its arguments. For
            // example, "spawn 3 true" gives ["spawn","3","true"].
            var line = new ArgLine(commandline);
            if (line.Args.Count < 1)
                return false;

            var command = FindCommand(line.Args[0]);
            if (command == null)
            {
                Debug.Log("DevCommandManager.Execute(): No Such Command: " + line.Args[0]);
                return false;
            }

            // Passes the whole list, name included. The list overload of Invoke skips index 0 when
            // it counts and converts arguments.
            Invoke(command, line.Args);
            return true;
        }

        /// <summary>
        /// Skips string conversion and the count check. The objects must already match the
        /// delegate's parameters, otherwise DynamicInvoke throws and Invoke logs the exception and
        /// returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Execute(Command command, object[] args)
        {
            return Invoke(command, args);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterMethods(object obj)
        {
            var type = obj.GetType();
            // Uses the cached metadata when this type was seen before, otherwise reflects it now;
            // CreateClassInfo also stores the result in classInfoes.
            var classInfo = classInfoes.GetOrDefault(type) ?? CreateClassInfo(type);

            for (var i = 0; i < classInfo.Commands.Count; ++i)
            {
                var info = classInfo.Commands[i];

                // A name already in Commands, under the current case rule, is skipped with a log.
                // If two objects of the same type are registered, the second object's commands are
                // never bound.
                var command = FindCommand(info.Name);
                if (command != null)
                {
                    Debug.Log("DevCommandManager.RegisterMethods(): Command Name Duplicated: " + info.Name);
                    continue;
                }

                command = new Command();
                command.Info = info;

                // Static methods get an unbound delegate, instance methods get one bound to obj.
                // MethodType is null when GetDelegateType rejected the signature (more than four
                // parameters). Because throwOnBindFailure is false, a bind failure also yields
                // null instead of throwing.
                command.Method = info.MethodType == null ? null : info.MethodInfo.IsStatic
                    ? Delegate.CreateDelegate(info.MethodType, info.MethodInfo, false)
                    : Delegate.CreateDelegate(info.MethodType, obj, info.MethodInfo, false);
                // A method without a delegate is logged and left out of Commands, so it can never
                // be found or run.
                if (command.Method == null)
                {
                    Debug.LogError("DevCommandManager.RegisterMethods(): Failed to create delegate: " + info.MethodInfo.DumpString());
                    continue;
                }

                Register(command);
            }
        }
        /// <summary>
        /// Removal goes by command name taken from the type's metadata, not by the object. Calling
        /// it with any instance of a registered type removes the commands currently registered
        /// under those names, whichever object they were bound to.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnregisterMethods(object obj)
        {
            var type = obj.GetType();
            var classInfo = classInfoes.GetOrDefault(type);
            if (classInfo == null)
            {
                Debug.LogError("DevCommandManager.UnregisterMethods(): Type never registered: " + type);
                return;
            }

            for (var i = 0; i < classInfo.Commands.Count; ++i)
            {
                var info = classInfo.Commands[i];
                // A name that was skipped as a duplicate or failed binding at registration is not
                // in Commands; that case only logs and moves on.
                var command = FindCommand(info.Name);
                if (command == null)
                {
                    Debug.Log("DevCommandManager.UnregisterMethods(): Can't find the command: " + info.Name);
                    continue;
                }

                Unregister(command);
            }
        }


        /// <summary>
        /// Runs a command line received as a dispatcher message. The bool result of Execute is
        /// discarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void Handler_ExecuteCommandLine(ExecuteCommandLineCall msg)
        {
            Execute(msg.CommandLine);
        }

        /// <summary>
        /// Re-announces every registered public command, so a listener that starts late can rebuild
        /// its command list; private commands are filtered out in DispatchCommandAdded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void Handler_RefreshRequest(RefreshCall msg)
        {
            for (var i = 0; i < Commands.Count; ++i)
                DispatchCommandAdded(Commands[i]);
        }

        /// <summary>
        /// Receives key-down messages for every bound key and runs each command whose bound key
        /// equals the message's filter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void KeyHandler(InputModule.KeyDowned msg)
        {
            for (var i = 0; i < Commands.Count; ++i)
            {
                var command = Commands[i];
                if (!msg.Filter.Equals(command.Info.Key))
                    continue;

                // Passing null makes Invoke count zero arguments, so only parameterless commands
                // can run from a key. Register only binds keys for those commands anyway.
                Invoke(command, (List<string>)null);
            }
        }

        /// <summary>
        /// Linear search that returns the first command whose name matches, or null. The comparison
        /// is ordinal, optionally ignoring case, so "Spawn" and "spawn" match only when
        /// CommandInsensitive is set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Command FindCommand(string commandName)
        {
            for (var i = 0; i < Commands.Count; ++i)
            {
                var cmd = Commands[i];
                if (string.Compare(cmd.Info.Name, commandName, CommandInsensitive ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) == 0)
                    return cmd;
            }
            return null;
        }

        /// <summary>
        /// Builds a command entry for each method of the type that carries DevCommandAttribute and
        /// whose parameters are all bool, int, float or string, then adds the ClassInfo to the
        /// cache.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ClassInfo CreateClassInfo(Type type)
        {
            var classInfo = new ClassInfo();
            classInfo.Type = type;

            // Covers public and non-public, static and instance methods. Private methods declared
            // on base types are not returned by Type.GetMethods, so those are never picked up.
            var methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            for (var i = 0; i < methods.Length; ++i)
            {
                var method = methods[i];
                var attr = method.GetAttribute<DevCommandAttribute>(false);
                if (attr == null)
                    continue;

                //Parameter Check
                var parameters = method.GetParameters();
                for (var j = 0; j < parameters.Length; ++j)
                {
                    var parameter = parameters[j];
                    var parameterType = parameter.ParameterType;
                    if (parameterType != typeof(bool) &&
                        parameterType != typeof(int) &&
                        parameterType != typeof(float) &&
                        parameterType != typeof(string))
                    {
                        Debug.LogError("DevCommandManager.CreateClassInfo(): Invalid Parameter Type: " + method.DumpString());
                        // Nulling the array marks the method as rejected. One unsupported
                        // parameter drops the whole method, not just that parameter.
                        parameters = null;
                        break;
                    }
                }
                if (parameters == null)
                    continue;

                var info = new CommandInfo();
                info.MethodInfo = method;
                info.Attribute = attr;
                // Applies RemovePrefix with "Dev_" first and then with "Command_", so a method
                // named with both prefixes in that order ends up with the remaining name.
                info.Name = AdjustCommandName(method.Name);
                // Falls back to the command name when the attribute gives no friendly name.
                info.FriendlyName = !attr.FriendlyName.IsNullOrEmpty() ? attr.FriendlyName : info.Name;
                info.Group = attr.Group ?? string.Empty;
                // Can be null for more than four parameters; RegisterMethods then logs and skips
                // the method.
                info.MethodType = GetDelegateType(method);
                // Commands returning IEnumerator are marked so that Invoke hands their result to
                // Chore.Execute instead of discarding it.
                info.IsChore = (method.ReturnType == typeof(IEnumerator));

                for (var j = 0; j < parameters.Length; ++j)
                {
                    var parameter = parameters[j];
                    info.ArgumentTypes.Add(parameter.ParameterType);
                    info.ArgumentNames.Add(MakeFirstCharUpper(parameter.Name));
                }


                //KeyBind
                info.KeyBindAttribute = method.GetAttribute<KeyBindAttribute>(false);
                // KeyCode.None means "no key binding", and Register and Unregister test for it
                // before touching InputModule.
                info.Key = (info.KeyBindAttribute == null) ? KeyCode.None : info.KeyBindAttribute.Key;

                //ClickBind
                info.ClickBindAttribute = method.GetAttribute<ClickBindAttribute>(false);
                if (info.ClickBindAttribute != null)
                {
                    info.ClickName = info.ClickBindAttribute.Name;
                }

                classInfo.Commands.Add(info);
            }

            // Add throws if the type is already cached. RegisterMethods only calls this after a
            // cache miss.
            classInfoes.Add(classInfo.Type, classInfo);
            return classInfo;
        }

        /// <summary>
        /// Binds a key only for parameterless commands and only if an InputModule exists. The
        /// command is added to Commands in every case, even when the key binding was refused.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Register(Command command)
        {
            if (command.Info.Key != KeyCode.None)
            {
                if (command.Info.ArgumentTypes.Count > 0)
                {
                    Debug.LogWarning("DevCommandManager.Register(): Can't bind key for command that requires parameters: " + command.Info.MethodInfo.DumpString());
                }
                else
                {
                    // Without an InputModule the key is silently not bound; Unregister checks the
                    // same way before removing the handler.
                    var module = GameSystem.FindModule<InputModule>();
                    if (module != null)
                    {
                        module.RegisterKey(command.Info.Key);

                        // The shared keyHandler delegate is registered once per key-bound command,
                        // each time filtered by that command's key.
                        GameSystem.Dispatcher.RegisterHandler(keyHandler, command.Info.Key, HandlerPriority.Default, DispatchKind.Dispatch, false);
                    }
                }
            }

            Commands.Add(command);
            DispatchCommandAdded(command);
        }

        /// <summary>
        /// Only commands whose attribute marks them public are announced.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DispatchCommandAdded(Command command)
        {
            if (!command.Info.Public)
                return;

            addedMsg.CommandName = command.Info.Name;
            addedMsg.FriendlyName = command.Info.FriendlyName;
            addedMsg.Group = command.Info.Group;

            // Hands over the CommandInfo lists themselves, so receivers see the same list objects
            // and not copies.
            addedMsg.ArgumentTypes = command.Info.ArgumentTypes;
            addedMsg.ArgumentNames = command.Info.ArgumentNames;
            GameSystem.Dispatch(addedMsg, null);
        }

        /// <summary>
        /// Maps a method signature to a matching Action or Func type, for up to four parameters.
        /// For example, void F(int, string) gives Action&lt;int,string&gt; and IEnumerator G(float)
        /// gives Func&lt;float,IEnumerator&gt;. Anything longer gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Type GetDelegateType(MethodInfo method)
        {
            ParameterInfo[] paramInfos;
            Type returnType;
            Type[] types;

            // Void methods are fully handled here, so the code below only deals with methods that
            // return a value.
            if (method.ReturnType == typeof(void))
            {
                paramInfos = method.GetParameters();
                switch (paramInfos.Length)
                {
                    case 0:
                        return typeof(Action);
                    case 1:
                        return typeof(Action<>).MakeGenericType(paramInfos[0].ParameterType);
                    case 2:
                        return typeof(Action<,>).MakeGenericType(paramInfos[0].ParameterType, paramInfos[1].ParameterType);
                    case 3:
                        return typeof(Action<,,>).MakeGenericType(paramInfos[0].ParameterType, paramInfos[1].ParameterType, paramInfos[2].ParameterType);
                    case 4:
                        return typeof(Action<,,,>).MakeGenericType(paramInfos[0].ParameterType, paramInfos[1].ParameterType, paramInfos[2].ParameterType, paramInfos[3].ParameterType);
                    default:
                        Debug.LogError("DevCommandManager.GetDelegateType(): Support up to 4 Parameters: " + method.Name);
                        return null;
                }
            }

            paramInfos = method.GetParameters();
            if (paramInfos.Length > 4)
            {
                Debug.LogError("DevCommandManager.GetDelegateType(): Support up to 4 Parameters: " + method.Name);
                return null;
            }

            returnType = method.ReturnType;
            // One slot per parameter plus a final slot for the return type. With two parameters
            // returning bool the array is [p0, p1, bool], the order Func expects.
            types = new Type[paramInfos.Length + ((returnType == typeof(void)) ? 0 : 1)];
            for (var i = 0; i < paramInfos.Length; ++i)
                types[i] = paramInfos[i].ParameterType;

            Type result = null;
            if (returnType != typeof(void))
                types[types.Length - 1] = returnType;

            switch (paramInfos.Length)
            {
                case 0:
                    result = typeof(Func<>);
                    break;
                case 1:
                    result = typeof(Func<,>);
                    break;
                case 2:
                    result = typeof(Func<,,>);
                    break;
                case 3:
                    result = typeof(Func<,,,>);
                    break;
                case 4:
                    result = typeof(Func<,,,,>);
                    break;
            }
            // Picks the open Func type by parameter count and closes it with the types array, so
            // the return type becomes the last generic argument.
            return result.MakeGenericType(types);
        }

        /// <summary>
        /// Mirrors Register. The key handler is removed only under the same conditions under which
        /// it was added, then the command is dropped and a removal is announced for public
        /// commands.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Unregister(Command command)
        {
            if (command.Info.Key != KeyCode.None)
            {
                if (command.Info.ArgumentTypes.Count == 0)
                {
                    var module = GameSystem.FindModule<InputModule>();
                    if (module != null)
                        GameSystem.Dispatcher.UnregisterHandler(keyHandler, command.Info.Key, HandlerPriority.Default, DispatchKind.Dispatch);
                }
            }

            // Remove works by reference; the command came from FindCommand, so it is the instance
            // stored in the list.
            Commands.Remove(command);
            DispatchCommandRemoved(command);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DispatchCommandRemoved(Command command)
        {
            if (!command.Info.Public)
                return;

            removedMsg.CommandName = command.Info.Name;
            GameSystem.Dispatch(removedMsg, null);
        }

        /// <summary>
        /// Converts the string arguments in argLine (index 0 is the command name) to the method's
        /// parameter types and calls the delegate. A count mismatch or a value that fails to parse
        /// logs a message and nothing is called.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Invoke(Command command, List<string> argLine)
        {
            var args = command.Info.ArgumentTypes.Count;
            // A null list counts as zero arguments. A line "give 5" gives count 1, which must
            // equal the number of parameters.
            var count = (argLine != null) ? (argLine.Count - 1) : 0;
            if (args != count)
            {
                Debug.Log(string.Format("Command({0}) requires {1} parameters but \"{2}\" passed", command.Info.Name, args, count));
                return;
            }

            var arguments = new object[args];
            for (var i = 0; i < arguments.Length; ++i)
            {
                // Offset by one to skip the command name, so parameter i reads argLine[i + 1].
                var param = argLine[i + 1];

                var type = command.Info.ArgumentTypes[i];
                if (type == typeof(bool))
                {
                    bool value;
                    if (!StringConv.TryParse(param, out value))
                    {
                        Debug.Log(string.Format("Command({0}) requires Bool parameter({1}) but \"{2}\" passed", command.Info.Name, i + 1, param));
                        return;
                    }
                    arguments[i] = value;
                    continue;
                }

                if (type == typeof(int))
                {
                    int value;
                    if (!StringConv.TryParse(param, out value))
                    {
                        Debug.Log(string.Format("Command({0}) requires Int parameter({1}) but \"{2}\" passed", command.Info.Name, i + 1, param));
                        return;
                    }
                    arguments[i] = value;
                    continue;
                }

                if (type == typeof(long))
                {
                    long value;
                    if (!StringConv.TryParse(param, out value))
                    {
                        Debug.Log(string.Format("Command({0}) requires Long parameter({1}) but \"{2}\" passed", command.Info.Name, i + 1, param));
                        return;
                    }
                    arguments[i] = value;
                    continue;
                }

                if (type == typeof(float))
                {
                    float value;
                    if (!StringConv.TryParse(param, out value))
                    {
                        Debug.Log(string.Format("Command({0}) requires Float parameter({1}) but \"{2}\" passed", command.Info.Name, i + 1, param));
                        return;
                    }
                    arguments[i] = value;
                    continue;
                }

                if (type == typeof(string))
                {
                    arguments[i] = param;
                    continue;
                }

                Debug.LogError("DevCommandManager.Invoke(): Unknown Paramter Type. Can't reach here");
                return;
            }

            // Calls the object[] overload; its success flag is not passed back to the caller.
            Invoke(command, arguments);
        }

        /// <summary>
        /// Calls the delegate dynamically and catches any exception, logging it and returning
        /// false. Coroutine-style commands have their returned IEnumerator passed on to
        /// Chore.Execute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Invoke(Command command, object[] args)
        {
            try
            {
                if (command.Info.IsChore)
                {
                    var result = command.Method.DynamicInvoke(args);
                    // The as cast gives null if the returned object is not an IEnumerator.
                    Chore.Execute(result as IEnumerator);
                }
                else
                {
                    command.Method.DynamicInvoke(args);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Used for argument names shown to listeners, e.g. "count" becomes "Count". An empty name
        /// is returned unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string MakeFirstCharUpper(string name)
        {
            if (name.Length > 0)
                return char.ToUpper(name[0]) + name.Substring(1);

            return name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string AdjustCommandName(string rawName)
        {
            rawName = rawName.RemovePrefix("Dev_");
            rawName = rawName.RemovePrefix("Command_");
            return rawName;
        }


        /// <summary>
        /// Sent for each public command on registration and again on every RefreshCall. The
        /// argument lists line up by index: ArgumentNames[i] names ArgumentTypes[i].
        /// </summary>
        [Serializable]
        public class CommandAdded :
            MessageBase
        {
            public string CommandName;
            public string FriendlyName;
            public string Group;
            public List<Type> ArgumentTypes;
            public List<string> ArgumentNames;
        }

        /// <summary>
        /// Sent when a public command is unregistered; only the name identifies it.
        /// </summary>
        [Serializable]
        public class CommandRemoved :
            MessageBase
        {
            public string CommandName;
        }

        /// <summary>
        /// An empty request; the manager answers by re-sending CommandAdded for every public
        /// command.
        /// </summary>
        [Serializable]
        public class RefreshCall : MessageBase
        {
        }

        /// <summary>
        /// Carries a full command line, command name first, handled the same way as
        /// Execute(string).
        /// </summary>
        [Serializable]
        public class ExecuteCommandLineCall : MessageBase
        {
            public string CommandLine;
        }

        
        [Serializable]
        public class SaveFileCall : MessageBase
        {
            public string Category;
            public string Filename;
            public byte[] Data;
        }

        /// <summary>
        /// Reflected metadata for one command method, shared by every object of the type that is
        /// registered. Name is the lookup key after prefix removal, and the argument lists hold one
        /// entry per parameter in declaration order.
        /// </summary>
        public class CommandInfo
        {
            public MethodInfo MethodInfo;
            public DevCommandAttribute Attribute;
            public string Name;
            public string FriendlyName;
            public string Group;
            public Type MethodType;
            public bool IsChore;
            public List<Type> ArgumentTypes = new List<Type>();
            public List<string> ArgumentNames = new List<string>();

            /// <summary>
            /// Attribute is set whenever CreateClassInfo builds an entry, since methods without
            /// DevCommandAttribute are skipped before this object exists.
            /// </summary>
            public bool Public
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return Attribute.Public;
                }
            }

            //KeyBind
            public KeyBindAttribute KeyBindAttribute;
            public KeyCode Key;

            //ClickBind
            public ClickBindAttribute ClickBindAttribute;
            /// <summary>
            /// Set only when ClickBindAttribute is present, otherwise left null.
            /// </summary>
            public string ClickName;
        }

        /// <summary>
        /// A registered command: its shared metadata plus a delegate bound to the registering
        /// object, or unbound for static methods.
        /// </summary>
        public class Command
        {
            public CommandInfo Info;
            public Delegate Method;
        }
        /// <summary>
        /// The cached result of one reflection scan of a type, kept in classInfoes.
        /// </summary>
        class ClassInfo
        {
            public Type Type;
            public List<CommandInfo> Commands = new List<CommandInfo>();
        }
    }
}
