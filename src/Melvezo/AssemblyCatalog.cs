/*
 * Indexes the types of loaded assemblies under keys registered in advance: attribute, base class
 * or interface, short-name prefix or suffix, and namespace. It then looks those types up by name
 * and creates instances of them. Callers first register keys with the Add methods, which create
 * empty buckets, and then call Parse or ParseAll. Parsing scans every type of each assembly and
 * files it, keyed by full name, into every bucket whose key it matches. Keys registered after
 * Parse stay empty until the next Parse, and while Forward is set registrations and lookups go to
 * that catalog instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Melvezo
{
    // NOTE: This class is not thread-safe.
    public class AssemblyCatalog
    {
        /// <summary>
        /// Assemblies scanned by the last Parse; one whose GetTypes throws anything other than a
        /// type-load exception is skipped and not listed here.
        /// </summary>
        List<Assembly> assemblies = new List<Assembly>();

        /// <summary>
        /// Catalog to delegate to. While non-null, each Add, Find and Create method and data
        /// property calls the same member on it, to the end of the forward chain, and this
        /// instance's own tables are neither read nor filled.
        /// </summary>
        public AssemblyCatalog Forward;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        bool isParsed;

        /// <summary>
        /// Outer keys are registered attribute types; each inner dictionary maps a type's full name
        /// to a type carrying that attribute. The other five tables share this inner shape.
        /// </summary>
        Dictionary<Type, Dictionary<string, Type>> attributedTypes = new Dictionary<Type, Dictionary<string, Type>>();
        /// <summary>
        /// Keyed by registered non-interface type; filled through IsSubclassOf, so the registered
        /// class itself is never included.
        /// </summary>
        Dictionary<Type, Dictionary<string, Type>> inhertedTypes = new Dictionary<Type, Dictionary<string, Type>>();
        Dictionary<Type, Dictionary<string, Type>> implementedTypes = new Dictionary<Type, Dictionary<string, Type>>();
        /// <summary>
        /// Outer key is a short-name prefix, so a type named CmdMove lands under "Cmd"; inner keys
        /// are still full names, which is why FindPrefixed searches values.
        /// </summary>
        Dictionary<string, Dictionary<string, Type>> prefixedTypes = new Dictionary<string, Dictionary<string, Type>>();
        Dictionary<string, Dictionary<string, Type>> postfixedTypes = new Dictionary<string, Dictionary<string, Type>>();
        /// <summary>
        /// Outer key is matched against the namespace with StartsWith, so "Game.UI" also collects
        /// types in "Game.UI.Menus" and "Game.UIKit".
        /// </summary>
        Dictionary<string, Dictionary<string, Type>> namespaceTypes = new Dictionary<string, Dictionary<string, Type>>();

        /// <summary>
        /// Returns the live dictionary at the end of the Forward chain, so callers that change it
        /// change that catalog's index.
        /// </summary>
        public Dictionary<Type, Dictionary<string, Type>> AttributedTypes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Forward == null ? attributedTypes : Forward.AttributedTypes; }
        }

        public Dictionary<Type, Dictionary<string, Type>> InhertedTypes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Forward == null ? inhertedTypes : Forward.InhertedTypes; }
        }

        public Dictionary<Type, Dictionary<string, Type>> ImplementedTypes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Forward == null ? implementedTypes : Forward.ImplementedTypes; }
        }

        public Dictionary<string, Dictionary<string, Type>> PrefixedTypes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Forward == null ? prefixedTypes : Forward.PrefixedTypes; }
        }

        public Dictionary<string, Dictionary<string, Type>> PostfixedTypes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Forward == null ? postfixedTypes : Forward.PostfixedTypes; }
        }

        public Dictionary<string, Dictionary<string, Type>> NamespaceTypes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Forward == null ? namespaceTypes : Forward.NamespaceTypes; }
        }

        /// <summary>
        /// First assembly scanned by the last Parse, or null when nothing was scanned.
        /// </summary>
        public Assembly Assembly
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Forward == null ? assemblies.FirstOrDefault() : Forward.Assembly; }
        }

        public List<Assembly> Assemblies
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Forward == null ? assemblies : Forward.Assemblies; }
        }

        /// <summary>
        /// Not forwarded: a forwarding catalog reports only its own flag, which Parse leaves unset
        /// while Forward is non-null.
        /// </summary>
        public bool IsParsed
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return isParsed; }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { isParsed = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddAttribute<T>() where T : Attribute
        {
            AddAttribute(typeof(T));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddAttribute(Type t)
        {
            if (Forward != null)
            {
                Forward.AddAttribute(t);
                return;
            }

            // IsSubclassOf excludes the type itself, so typeof(Attribute) is rejected along with
            // any non-attribute type.
            if (!t.IsSubclassOf(typeof(Attribute)))
                throw new Exception("AssemblyCatalog.AddAttribute(): t should be attribute type: " + t.FullName);
            // Registering the same key again keeps the existing bucket and what it already holds.
            attributedTypes.TryAdd(t, new Dictionary<string, Type>());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add<T>()
        {
            Add(typeof(T));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(Type t)
        {
            if (Forward != null)
            {
                Forward.Add(t);
                return;
            }

            // Interfaces are matched later by HasInterface and everything else by IsSubclassOf, so
            // this choice decides which scan fills the bucket and which table Find reads.
            var dic = t.IsInterface ? implementedTypes : inhertedTypes;
            dic.TryAdd(t, new Dictionary<string, Type>());
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddPrefixed(string name)
        {
            if (Forward != null)
            {
                Forward.AddPrefixed(name);
                return;
            }

            prefixedTypes.TryAdd(name, new Dictionary<string, Type>());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddPostfixed(string name)
        {
            if (Forward != null)
            {
                Forward.AddPostfixed(name);
                return;
            }

            postfixedTypes.TryAdd(name, new Dictionary<string, Type>());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddNamespace(string ns)
        {
            if (Forward != null)
            {
                Forward.AddNamespace(ns);
                return;
            }

            namespaceTypes.TryAdd(ns, new Dictionary<string, Type>());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Type FindAttributed<T>(string name)
            where T : Attribute
        {
            return FindAttributed(typeof(T), name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Type FindAttributed(Type attributeType, string name)
        {
            if (Forward != null)
                return Forward.FindAttributed(attributeType, name);

            // Null for an unregistered attribute; name must be a full name such as
            // "Game.Units.Tank", because buckets are keyed by FullName.
            var dic = attributedTypes.GetOrDefault(attributeType);
            if (dic == null)
                return null;

            return dic.GetOrDefault(name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T CreateAttributed<T>(Type attributeType, string name)
            where T : class
        {
            if (Forward != null)
                return Forward.CreateAttributed<T>(attributeType, name);

            var type = FindAttributed(attributeType, name);
            if (type == null)
                return null;
            // Activator.CreateInstance throws when the type has no public parameterless
            // constructor; the as cast gives null, not an exception, when the object is not a T.
            return Activator.CreateInstance(type) as T;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Type Find<T>(string name)
        {
            return Find(typeof(T), name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Type Find(Type t, string name)
        {
            if (Forward != null)
                return Forward.Find(t, name);

            // Same interface test as Add, so the lookup reads the table the type was registered
            // in; an unregistered type gives null.
            var dic = (t.IsInterface ? implementedTypes : inhertedTypes).GetOrDefault(t);
            if (dic == null)
                return null;
            return dic.GetOrDefault(name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<Type> Find<T>()
        {
            return Find(typeof(T));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<Type> Find(Type t)
        {
            if (Forward != null)
                return Forward.Find(t);
            var dic = (t.IsInterface ? implementedTypes : inhertedTypes).GetOrDefault(t);
            if (dic == null)
                return null;
            // The dictionary's live value collection, so it reflects a later Parse; an
            // unregistered type gives null rather than an empty sequence.
            return dic.Values;
        }

        // NOTE: t must be interface or abstract class with no-argument constructor.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T Create<T>(string name)
            where T : class
        {
            return Create(typeof(T), name) as T;
        }

        // NOTE: t must be interface or abstract class with no-argument constructor.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public object Create(Type type, string name)
        {
            if (Forward != null)
                return Forward.Create(type, name);

            var cls = Find(type, name);
            if (cls == null)
                return null;
            return Activator.CreateInstance(cls);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Type FindPrefixed(string prefix, string name)
        {
            if (Forward != null)
                return Forward.FindPrefixed(prefix, name);

            var dic = prefixedTypes.GetOrDefault(prefix);
            if (dic == null)
                return null;
            // Linear search by short name: prefix "Cmd" and name "Move" return the first entry
            // whose Name is "CmdMove", whatever its namespace, so equal short names in two
            // namespaces yield only one.
            return dic.Values.FirstOrDefault(t => t.Name == prefix + name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T CreatePrefixed<T>(string prefix, string name)
            where T : class
        {
            if (Forward != null)
                return Forward.CreatePrefixed<T>(prefix, name);

            var type = FindPrefixed(prefix, name);
            if (type == null)
                return null;
            return Activator.CreateInstance(type) as T;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Type FindPostfixed(string name, string postfix)
        {
            if (Forward != null)
                return Forward.FindPostfixed(name, postfix);

            var dic = postfixedTypes.GetOrDefault(postfix);
            if (dic == null)
                return null;
            // Mirror of FindPrefixed: name "Player" and postfix "View" look for a type whose short
            // Name is exactly "PlayerView".
            return dic.Values.FirstOrDefault(t => t.Name == name + postfix);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T CreatePostfixed<T>(string name, string postfix)
            where T : class
        {
            if (Forward != null)
                return Forward.CreatePostfixed<T>(name, postfix);

            var type = FindPostfixed(name, postfix);
            if (type == null)
                return null;
            return Activator.CreateInstance(type) as T;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Type FindNamespaced(string ns, string name)
        {
            if (Forward != null)
                return Forward.FindNamespaced(ns, name);

            var dic = namespaceTypes.GetOrDefault(ns);
            if (dic == null)
                return null;
            // ns must equal a registered key exactly, and name must be the type's full name.
            return dic.GetOrDefault(name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T CreateNamespaced<T>(string ns, string name)
            where T : class
        {
            if (Forward != null)
                return Forward.CreateNamespaced<T>(ns, name);

            var type = FindNamespaced(ns, name);
            if (type == null)
                return null;
            return Activator.CreateInstance(type) as T;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ITagProtocol CreateDefaultProtocol()
        {
            if (Forward != null)
                return Forward.CreateDefaultProtocol();

            // Null unless ITagProtocol was registered with Add, since only registered interfaces
            // get a bucket.
            var protocols = Find<ITagProtocol>();
            if (protocols == null)
                return null;

            // Interfaces also report IsAbstract, so this drops abstract classes and derived
            // interfaces, leaving concrete candidates.
            protocols = protocols.Where(p => !p.IsAbstract);
            var cnt = protocols.Count();

            // The lazy query runs once for Count and again for SingleOrDefault; with two or more
            // candidates nothing is created.
            if (cnt > 1)
            {
                Trace.Error("AssemblyCatalog.CreateDefaultProtocol(): Multiple protocol detected: " + cnt);
                return null;
            }

            // At most one candidate remains here, so SingleOrDefault cannot throw; zero candidates
            // give null.
            var cls = protocols.SingleOrDefault();
            if (cls == null)
                return null;
            return Activator.CreateInstance(cls) as ITagProtocol;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            // Unlike Parse, Clear removes registered keys too, so every Add must be repeated
            // before parsing again; it acts on this instance even while Forward is set.
            prefixedTypes.Clear();
            postfixedTypes.Clear();
            implementedTypes.Clear();
            inhertedTypes.Clear();

            namespaceTypes.Clear();
            attributedTypes.Clear();

            assemblies.Clear();
            Forward = null;
            IsParsed = false;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Parse(Assembly assem)
        {
            var assems = new List<Assembly>();
            assems.Add(assem);
            // Parse replaces rather than accumulates, so parsing a second assembly this way drops
            // the types found in the first.
            Parse(assems);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ParseAll()
        {
            // Snapshot of assemblies loaded right now; ones loaded later are unseen until the next
            // parse.
            var assems = AppDomain.CurrentDomain.GetAssemblies().ToList();
            Parse(assems);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Parse(List<Assembly> assems)
        {
            // A forwarding catalog neither scans nor sets IsParsed; the target must be parsed
            // instead.
            if (Forward != null)
                return;

            assemblies.Clear();

            // Only inner contents are emptied; keys survive, so one set of registrations can be
            // reparsed against new assemblies.
            foreach (var kv in attributedTypes)
                kv.Value.Clear();
            foreach (var kv in inhertedTypes)
                kv.Value.Clear();
            foreach (var kv in implementedTypes)
                kv.Value.Clear();
            foreach (var kv in prefixedTypes)
                kv.Value.Clear();
            foreach (var kv in postfixedTypes)
                kv.Value.Clear();
            foreach (var kv in namespaceTypes)
                kv.Value.Clear();

            // Each assembly is tested against every registered key, so cost grows with keys times
            // types.
            foreach (var assem in assems)
                DoParse(assem);

            IsParsed = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddTypeToDictionary(Dictionary<string, Type> dict, Type t)
        {
            // Keeps the first type seen for a full name and logs any later one, as when two
            // scanned assemblies define the same full name.
            if (!dict.TryAdd(t.FullName, t))
                Trace.Warning("AssemblyCatalog.AddTypeToDictionary(): Duplicated: " + t.FullName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void DoParse(Assembly assem)
        {
            Type[] types = null;
            try
            {
                types = assem.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                Trace.Error("Assembly Name: " + assem.FullName);
                Trace.Error("");

                Trace.Error("e.LoaderExceptions");
                Trace.Error(e.LoaderExceptions.DumpString("\n"));

                // 로드에 실패해도 정상으로 로드된 타입은 계속 체크하자.
                types = e.Types.Where(t => t != null).ToArray();
            }
            catch (Exception e)
            {
                Trace.Exception(e);
                // Any other failure skips the assembly entirely: it fills no bucket and is not
                // added to assemblies.
                Trace.Error(
               "AssemblyCatalog.DoParse(): Error in " + assem.GetName().Name + ". Remove library/temp folder and restart.");
                return;
            }

            // Find types with attributes types.
            foreach (var kv in attributedTypes)
            {
                // A type can land in several buckets, one per matching key, and in several tables.
                foreach (var type in types)
                {
                    if (type.HasAttribute(kv.Key))
                        AddTypeToDictionary(kv.Value, type);
                }
            }

            // Find derived types.
            foreach (var kv in inhertedTypes)
            {
                foreach (var type in types)
                {
                    if (type.IsSubclassOf(kv.Key))
                        AddTypeToDictionary(kv.Value, type);
                }
            }

            // Find implemented types.
            foreach (var kv in implementedTypes)
            {
                foreach (var type in types)
                {
                    if (type.HasInterface(kv.Key))
                        AddTypeToDictionary(kv.Value, type);
                }
            }

            // Fine types with prefixes.
            foreach (var kv in prefixedTypes)
            {
                foreach (var type in types)
                {
                    if (type.Name.StartsWith(kv.Key))
                        AddTypeToDictionary(kv.Value, type);
                }
            }

            // Find types with postfixes.
            foreach (var kv in postfixedTypes)
            {
                foreach (var type in types)
                {
                    if (type.Name.EndsWith(kv.Key))
                        AddTypeToDictionary(kv.Value, type);
                }
            }

            // Find types in namespaces.
            foreach (var kv in namespaceTypes)
            {
                foreach (var type in types)
                {
                    var ns = type.Namespace;
                    // Types in the global namespace have no Namespace and are skipped, so no
                    // namespace key finds them.
                    if (!ns.IsNullOrEmpty() && ns.StartsWith(kv.Key))
                        AddTypeToDictionary(kv.Value, type);
                }
            }

            // Also reached after a partial type load, so a listed assembly may have contributed
            // only some of its types.
            assemblies.Add(assem);
        }
    }
}
