/*
 * Gathers tweakable fields (DevVariable) and reported fields (ReportVariable) from static classes
 * and object instances, sorts them into named groups, and keeps listeners in sync through
 * dispatched messages. Registration adds each variable to a flat list and to its group's list,
 * then broadcasts the whole serialized variable list. Edits find a variable by FullName, write
 * through its Reference, mark it Dirty and send a typed change message at once. Update later sends
 * one VariableEdited message per dirty variable and, when EnableReporting is set, a Reporting
 * message. Initialize hands the instance to GameSystem.Dispatcher, and Cleanup removes it and
 * empties every list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Melvezo {
    public class Watcher {

      // types --------------------------------------------
        
        public class ListCall : MessageBase
        { }

        /// <summary>
        /// Carries every registered DevVariable, each serialized to one string, in DevVariables
        /// order; the one listedMsg instance is cleared and refilled on each broadcast.
        /// </summary>
        [Serializable]
        public class VariablesListed : MessageBase
        {
            public List<String> VarList = new List<String>();            // list of DevVariable serialized
        }
        
        /// <summary>
        /// Holds one dirty DevVariable, serialized; NotifyEditedDevVariables sends it once per
        /// dirty variable, reusing the same instance each time.
        /// </summary>
        [Serializable]
        public class VariableEdited : MessageBase
        {
            public String SerializedVariable;   // serialized DevVariable
        }

        
        /// <summary>
        /// Handler_CommandCall expects exactly two space-separated tokens, a FullName and the new
        /// value as text; any other token count is rejected.
        /// </summary>
        [Serializable]
        public class ExecuteCommandLine : MessageBase
        {
            public string    Command;    // full-name of variable and value
        }

        [Serializable]
        public class Reporting : MessageBase
        {
            /// <summary>
            /// Set from Time.frameCount just before dispatch.
            /// </summary>
            public int      FrameNumber;
            /// <summary>
            /// Entries come from GameSystem.Pool and go back to it at the start of the next Report,
            /// so a receiver must not keep them past that call.
            /// </summary>
            public List<ReportVariable.Serialized> Variables = new List<ReportVariable.Serialized>();   // serialized ReportVariable
        }

        public class IntChanged : MessageBase
        {
            public int      Value;   
        }
        public class FloatChanged : MessageBase
        {
            public float    Value;  
        }
        public class BoolChanged : MessageBase
        {
            public bool     Value;  
        }
        public class StringChanged : MessageBase
        {
            public String   Value;  
        }
        /// <summary>
        /// Typed as object so that a value of any enum type fits, as read from the Reference's
        /// EnumValue.
        /// </summary>
        public class EnumChanged : MessageBase
        {
            public object   Value;  
        }

        

        /// <summary>
        /// Name is the key that FindGroup matches exactly; the two lists hold the subset of the
        /// Watcher's flat lists registered under that name.
        /// </summary>
        public class Group {    // class Watcher.Group
            public String                   Name;
            public List<DevVariable>        DevVariables;
            public List<ReportVariable>     ReportVariables;
        } // class Watcher.Group


    // ---------------------------------------------
        public bool                         EnableReporting;

        /// <summary>
        /// Only Cleanup empties this list; group names stay unique because RegisterStaticClass
        /// refuses a taken name and Register reuses an existing group.
        /// </summary>
        public List<Group>              Groups = new List<Group>();                 
        /// <summary>
        /// Every DevVariable sits both here and in its group's list; FindVariable(fullName) and the
        /// notify loops walk this flat list.
        /// </summary>
        public List<DevVariable>        DevVariables = new List<DevVariable>();        // all DevVars
        public List<ReportVariable>     ReportVariables = new List<ReportVariable>(); // all ReportVars

        /// <summary>
        /// While true, NotifyVariablesListed returns at once, so a batch of RegisterStaticClass
        /// calls produces one broadcast instead of one per class.
        /// </summary>
        private     bool                suppressListed = false;
        // reusable messages --------------------------------------
        private     VariablesListed     listedMsg = new VariablesListed();
        /// <summary>
        /// Each message below is a single instance reused for every dispatch; its fields are
        /// overwritten each time, so a receiver holding a reference sees later values.
        /// </summary>
        private     Reporting           reportingMsg = new Reporting();
        private     VariableEdited      variableEditedMsg = new VariableEdited();
        private     BoolChanged         boolChangedMsg = new BoolChanged();
        private     IntChanged          intChangedMsg = new IntChanged();
        private     FloatChanged        floatChangedMsg = new FloatChanged();
        private     StringChanged       stringChangedMsg = new StringChanged();
        private     EnumChanged         enumChangedMsg = new EnumChanged();


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Initialize() {
            // Registers this instance with the dispatcher; Cleanup's UnregisterMethods reverses
            // it.
            GameSystem.Dispatcher.RegisterMethods(this);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Cleanup() {
            GameSystem.Dispatcher.UnregisterMethods(this);
            // The lists are cleared, but the reusable messages keep their last contents, including
            // pooled entries still held in reportingMsg.Variables.
            Groups.Clear();

            DevVariables.Clear();
            ReportVariables.Clear();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RegisterDevVariableGroups() {
            suppressListed = true;      // suppress notifying each group registrations

            // find all DevVariableGroups (marked DevVariableGroupAttribute)
            var types = GameSystem.AssemblyCatalog.AttributedTypes[typeof(DevVariableGroupAttribute)];
            // Every attributed type goes through RegisterStaticClass; a type that is not static,
            // or whose group name is taken, is logged and skipped, and the loop goes on.
            foreach (var type in types) {
                RegisterStaticClass(type.Value);
            }

            // Reset before the single broadcast, otherwise NotifyVariablesListed would return
            // without sending.
            suppressListed = false;
            NotifyVariablesListed();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool RegisterStaticClass(Type classType) {
            // register all fields in static class
            if( !IsStaticClass(classType) ) {
                Debug.LogError("DevVariableManager.RegisterStaticClass(): Should be static class: " + classType.Name);
                return false;
            }

            String prefix = "DevVar_";

            // create group with the class-name
            String groupName = classType.Name.RemovePrefix(prefix);
            Group group = FindGroup(groupName);
            
            // Names must be unique: a second class yielding the same name is refused before any
            // field is read, and the first group is left untouched.
            if( group != null ) {
                Debug.LogError("DevVariableManager.RegisterStaticClass(): Alreay Same Group Exist: " + groupName);
                return false;
            }
            
            group = CreateGroup(groupName);

            // Only public static fields are scanned; private static fields are never registered.
            var fields = classType.GetFields(BindingFlags.Static | BindingFlags.Public);
            for (int i = 0; i < fields.Length; i++) {
                FieldInfo fieldInfo = fields[i];
                
                // Report section ------------------------------------------------
                if( ReportVariable.IsReportableType(fieldInfo) ) {
                    ReportVariable rvar = new ReportVariable(fieldInfo, group.Name);
                    ReportVariables.Add(rvar);
                    group.ReportVariables.Add(rvar);
                    continue;
                }

                // DevVariable section ------------------------------------------------
                if( fieldInfo.FieldType == typeof(String) ) {
                    Debug.LogError("DevVariableManager.RegisterStaticClass(): string type not supported: " + fieldInfo.DumpString());
                    continue;
                }

                if( VariableReferencer.IsSupportedType(fieldInfo)==false ) {
                    Debug.LogError("DevVariableManager.RegisterStaticClass(): UnsupportedType: " + fieldInfo.DumpString());
                    continue;
                }
                
                // register as a DevVariable
                var devVar = new DevVariable(null, fieldInfo, group.Name, null);
                DevVariables.Add(devVar);
                group.DevVariables.Add(devVar);
            }
            
            // Inside RegisterDevVariableGroups suppressListed swallows this call; a direct call
            // broadcasts immediately.
            NotifyVariablesListed();
            
            return true;
        }


        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool Register(object obj, String fieldName, String groupName=null) {
            // find GroupInfo, create if not found
            Type  classType = obj.GetType();
            // A null or empty groupName falls back to the runtime class name, and an unknown group
            // is created on the spot, so unlike RegisterStaticClass this never fails on an
            // existing group.
            groupName = String.IsNullOrEmpty(groupName)? classType.Name : groupName; 
            Group group = FindGroup(groupName) ?? CreateGroup(groupName);
            
            // find FieldInfo
            FieldInfo fieldInfo = classType.GetField(fieldName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            if(fieldInfo == null ) {
                Debug.LogError("DevVariableManager.Register(): No such field: " + fieldName);
                return false;
            }
        
            if (fieldInfo.FieldType == typeof(String)) {
                Debug.LogError("DevVariableManager.Register(): string type not supported: " + fieldInfo.DumpString());
                return false;
            }

            if( VariableReferencer.IsSupportedType(fieldInfo)==false ) {
                Debug.LogError("DevVariableManager.Register(): UnsupportedType: " + fieldInfo.DumpString());
                return false;
            }
            
            // register DevVariable
            const string hashFormat = "{0}_{1:X}";
            string hashedName = String.Format(hashFormat, fieldName, obj.GetHashCode());
            var devVar = new DevVariable(obj, fieldInfo, group.Name, hashedName);
            DevVariables.Add(devVar);
            group.DevVariables.Add(devVar);
            
            NotifyVariablesListed();
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Group FindGroup(String name) {
            // An exact, case-sensitive linear match; the first group with the name wins.
            for (int i = 0; i < Groups.Count; i++) {
                if( Groups[i].Name == name ) {
                    return Groups[i];
                }
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DevVariable FindVariable(String groupName, String variableName) {
            var group = FindGroup(groupName);
            if(group==null) {
                return null;
            }
            
            // Matches by Name within one group, while the overload below matches FullName across
            // all groups.
            for (int i = 0; i < group.DevVariables.Count; i++) {
                if( group.DevVariables[i].Name == variableName ) {
                    return group.DevVariables[i];
                }
            }
            return null;
        }       

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DevVariable FindVariable(String fullName) {
            // A linear scan of every DevVariable, run by every edit, touch, Load key and command;
            // the first FullName match is returned.
            for (int i = 0; i < DevVariables.Count; i++) {
                var devVar = DevVariables[i];
                if( devVar.FullName==fullName ) {
                    return devVar;
                }
            }
            return null;
        }       

        // set value  --------------------------------------
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool EditVariable(String fullName, bool value) {
            var devVar = FindVariable(fullName);
            if(devVar==null){
                Debug.LogError("Watcher.EditVariable(): Can't find such variable: " + fullName);
                return false;
            }
            
            // Writes through the variable's Reference; the typed change message goes out now, and
            // the Dirty flag makes the next Update send a VariableEdited message as well.
            devVar.Reference.BoolValue = value;
            devVar.Dirty = true;
            NotifyChanged(devVar);
            return true;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool EditVariable(String fullName, int value) {
            var devVar = FindVariable(fullName);
            if(devVar==null){
                Debug.LogError("Watcher.EditVariable(): Can't find such variable: " + fullName);
                return false;
            }  

            devVar.Reference.IntValue = value;
            devVar.Dirty = true;
            NotifyChanged(devVar);
            return true;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool EditVariable(String fullName, float value) {
            var devVar = FindVariable(fullName);
            if(devVar==null){
                Debug.LogError("Watcher.EditVariable(): Can't find such variable: " + fullName);
                return false;
            }  

            devVar.Reference.FloatValue = value;
            devVar.Dirty = true;
            NotifyChanged(devVar);
            return true;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool EditVariable(String fullName, String value) {
            var devVar = FindVariable(fullName);
            if(devVar==null){
                Debug.LogError("Watcher.EditVariable(): Can't find such variable: " + fullName);
                return false;
            }  
            
            devVar.Reference.StringValue = value;
            devVar.Dirty = true;
            NotifyChanged(devVar);
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool EditVariable(String fullName, object enumValue) {
            var devVar = FindVariable(fullName);
            if(devVar==null){
                Debug.LogError("Watcher.EditVariable(): Can't find such variable: " + fullName);
                return false;
            }  
            
            // Overload choice uses the argument's static type, so any value typed as object, even
            // a boxed int, lands here and is written through EnumValue.
            devVar.Reference.EnumValue = enumValue;
            devVar.Dirty = true;
            NotifyChanged(devVar);
            return true;
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool TouchVariable(String fullName) {   // to update gui
            var devVar = FindVariable(fullName);
            if(devVar==null){
                Debug.LogError("Watcher.TouchVariable(): Can't find such variable: " + fullName);
                return false;
            }  
            
            // Changes nothing but re-sends the current value now and schedules a VariableEdited
            // message for the next Update.
            devVar.Dirty = true;
            NotifyChanged(devVar);
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool TouchGroup(String groupName) {   // to update gui
            var group = FindGroup(groupName);
            if(group==null){
                // Unlike TouchVariable, an unknown group returns false without logging.
                return false;
            }
            
            // Only DevVariables are touched; the group's ReportVariables are left as they are.
            for (int i = 0; i < group.DevVariables.Count; i++) {
                var devVar = group.DevVariables[i];
                devVar.Dirty = true;
                NotifyChanged(devVar);
            }
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Update() {
            // Edited messages go out before the report on each call; while EnableReporting is
            // false, Report never runs and the pooled entries from the last report stay in place.
            NotifyEditedDevVariables();
            if (EnableReporting) {
                Report();
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Load(ConfigAsset config) {
            // Keys are matched as FullName; an unknown key only logs a warning, so a config
            // holding stale names still loads the rest.
            for (int i = 0; i < config.KeyValues.Count; i++) {
                ConfigAsset.KeyValue kv = config.KeyValues[i];
                
                // Load to dev-var
                DevVariable var = FindVariable(kv.Key);
                if (var == null) {
                    Debug.LogWarning("DevVariableManager.Load(): No such variable: " + kv.Key);
                } else {
                    // Values go in as text through StringValue; the variable is not marked Dirty
                    // and gets no typed change message, only the one list broadcast after the
                    // loop.
                    var.Reference.StringValue = kv.Value;                
                }
            }
            NotifyVariablesListed();
        }

    // message handlers
        [Handler]
        private void Handler_RefreshCall(ListCall msg) {
            // Answers a ListCall with the full serialized list, unless suppressListed is set.
            NotifyVariablesListed();
        }

        [Handler]
        private void Handler_CommandCall(ExecuteCommandLine msg) {
            // Splitting on spaces with empty entries removed lets "a   5" parse as two tokens,
            // while "a 5 6", or a value containing a space, gives three and is rejected.
            var fields = msg.Command.Split(SPACE_ARRAY, StringSplitOptions.RemoveEmptyEntries);
            
            if( fields.Length!=2 ) {
                Debug.LogError("DevVariableManager.Handler_CommandCall(): Invalid Command: " + msg.Command);
                return;
            }
            
            var var = FindVariable(fields[0]);
            if( var==null ) {
                Debug.LogWarning("DevVariableManager.Handler_CommandCall(): No such variable: " + fields[0]);
                return;
            }
            
            // Sets the value through StringValue and sends the typed change message; Dirty is not
            // set, so no VariableEdited message follows in Update.
            var.Reference.StringValue = fields[1];
            NotifyChanged(var);
        }


        //------------------------ private methods
        private bool IsStaticClass(Type type)
        {
            // Through reflection a C# static class reports both IsAbstract and IsSealed, so this
            // accepts static classes and rejects instantiable ones.
            return type.IsSealed && type.IsAbstract;
        }

        private Group CreateGroup(String groupName) {
            // Both lists are created here because registration adds to them right away; the group
            // joins Groups before it is filled.
            var group = new Group();
            group.Name = groupName;
            group.DevVariables = new List<DevVariable>();
            group.ReportVariables = new List<ReportVariable>();
            Groups.Add(group);
            return group;
        }

        private void NotifyVariablesListed() {
            if( suppressListed ) {
                return;
            }
            
            // The same message and list are reused, so the previous broadcast's contents are
            // replaced.
            listedMsg.VarList.Clear();
            for (int i = 0; i < DevVariables.Count; i++) {
                var devVar = DevVariables[i];
                listedMsg.VarList.Add(devVar.Serialize());
            }
            GameSystem.Dispatch(listedMsg);
        }
        
        // notify dirty variables and drop the dirty-flag
        private void NotifyEditedDevVariables() {
            int i;
            // Each dirty variable gets its own dispatch of the shared variableEditedMsg, and the
            // flag is cleared only after sending, so several edits between calls collapse into one
            // message per variable.
            for (i = 0; i < DevVariables.Count; i++) {
                var devVar = DevVariables[i];
                if( devVar.Dirty==false ) {
                    continue;
                }
                
                variableEditedMsg.SerializedVariable = devVar.Serialize();
                variableEditedMsg.Dispatch();
                devVar.Dirty = false;
            }
        }
        
        
        /// <summary>
        /// Separators for command parsing; only the space character counts, so a tab stays inside a
        /// token.
        /// </summary>
        private static readonly Char[]     SPACE_ARRAY = new Char[]{' '};
        
        private void Report() {
            var serializedVars = reportingMsg.Variables;

            // The previous report's entries go back to the pool first, so the list holds only this
            // call's entries.
            for (int i = 0; i < serializedVars.Count; i++) {
                GameSystem.Pool.Despawn(serializedVars[i]);
            }
            serializedVars.Clear();

            for (int i = 0; i < ReportVariables.Count; i++) {
                var rvar = ReportVariables[i];
                // Only dirty ReportVariables are sent, and this method leaves their Dirty flag as
                // it is.
                if( rvar.Dirty==false ) {
                    continue;
                }

                var serialized = GameSystem.Pool.Spawn<ReportVariable.Serialized>();
                rvar.SerializeTo(serialized);
                serializedVars.Add(serialized);
            }


            reportingMsg.FrameNumber = Time.frameCount;
            // Nothing is dispatched when no variable is dirty, though FrameNumber is still
            // updated.
            if (reportingMsg.Variables.Count > 0) {
                GameSystem.Dispatch(reportingMsg);
            }
        }
        
        private void NotifyChanged(DevVariable devVar) {
            Type   type = devVar.Reference.Type;
            
            // Branches on the Reference's type, testing String before IsEnum; any other type only
            // logs a warning. Each typed message is dispatched with the variable's FullName.
            if( type == typeof(bool) ) {
                boolChangedMsg.Value = devVar.Reference.BoolValue;
                boolChangedMsg.Dispatch(devVar.FullName);
            } else if( type == typeof(int) ) {
                intChangedMsg.Value = devVar.Reference.IntValue;
                intChangedMsg.Dispatch(devVar.FullName);
            } else if( type == typeof(float) ) {
                floatChangedMsg.Value = devVar.Reference.FloatValue;
                floatChangedMsg.Dispatch(devVar.FullName);
            } else if( type==typeof(String) ) {
                stringChangedMsg.Value = devVar.Reference.StringValue;
                stringChangedMsg.Dispatch(devVar.FullName);
            } else if( type.IsEnum ) {
                enumChangedMsg.Value = devVar.Reference.EnumValue;
                enumChangedMsg.Dispatch(devVar.FullName);
            } else {
                Debug.LogWarning("Watcher.NotifyChanged(): UnknownType: "+type);
            }
        }
    } // class Watcher
}
