/*
 * Collects a list of assemblies and answers queries over their types: lookup by name, by attribute
 * value or predicate, by base class or interface, plus members marked with attributes and embedded
 * manifest resources. Instances come from the constructor, the From* factories, or a process-wide
 * registry keyed by name. Every query walks Assemblies in insertion order, so the first assembly
 * holding a match wins. Lookups by attribute value store hits and misses in a per-instance cache
 * that is never cleared, so assemblies added later are not searched for keys already cached.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

using Commons.Foundation;

namespace Commons.Reflection
{
    public class Discovery
    {
        /// <summary>
        /// Filled only by CreateInstance; entries are never removed, so a name stays taken for the
        /// life of the process.
        /// </summary>
        private static Dictionary<string, Discovery> instances = new Dictionary<string, Discovery>();

        /// <summary>
        /// Holds Assembly objects; every query casts its items to Assembly, and AddAssembly does
        /// not check for duplicates.
        /// </summary>
        public ArrayList Assemblies;

        /// <summary>
        /// Maps string keys built from attribute types and hash codes to a Type or MemberInfo, or
        /// to null for a remembered miss.
        /// </summary>
        Hashtable cache;

        public Discovery()
        {
            Assemblies = new ArrayList();
            cache = new Hashtable();
        }

        /// <summary>
        /// Throws ApplicationException when the name is already registered; otherwise registers and
        /// returns a new empty instance.
        /// </summary>
        public static Discovery CreateInstance(string name)
        {
            var instance = new Discovery();
            if (instances.ContainsKey(name))
                throw new ApplicationException(string.Format("There is already an instance of Discovery with name '{0}", name));
            instances[name] = instance;
            return instance;
        }

        public static Discovery GetInstance(string name)
        {
            if (instances.ContainsKey(name) == false)
                return null;
            return instances[name];
        }

        /// <summary>
        /// Builds a new instance on every read, holding the assembly of the method that read this
        /// property.
        /// </summary>
        public static Discovery ExecutingAssembly
        {
            get
            {
                var instance = new Discovery();
                instance.AddAssembly(Assembly.GetCallingAssembly());
                return instance;
            }
        }

        public static Discovery FromAssembly(Assembly assembly)
        {
            var instance = new Discovery();
            instance.AddAssembly(assembly);
            return instance;
        }

        /// <summary>
        /// Scans only the top level of the directory; addAssembly receives each full path, and a
        /// null filter accepts every file. A file that is not a valid assembly makes LoadFrom
        /// throw.
        /// </summary>
        public static Discovery FromDirectory(string directory, Func<string, bool> addAssembly = null)
        {
            var instance = new Discovery();
            foreach (var file in Directory.GetFiles(directory, "*.dll"))
            {
                if (addAssembly == null || addAssembly(file))
                    instance.AddAssemblyFrom(file);
            }
            return instance;
        }

        /// <summary>
        /// Uses the first source that applies. If the executing assembly defines one of the marker
        /// types checked in AssemblyContextExtensions and Assembly.txt exists, it uses only the
        /// assembly named there. Otherwise it uses the list file, or failing that the dotted DLLs
        /// beside the entry assembly plus the executing assembly.
        /// </summary>
        public static Discovery FromBaseDirectory(string executableName)
        {
            var baseDirectory = PathUtil.BaseDirectory;
            // An executable-specific list such as "App-AssembliesPath.txt" takes precedence over
            // the shared AssembliesPath.txt.
            var filePath = Path.Combine(baseDirectory, executableName + "-AssembliesPath.txt");
            if (File.Exists(filePath) == false)
                filePath = Path.Combine(baseDirectory, "AssembliesPath.txt");

            var assembly = Assembly.GetExecutingAssembly();
            if (assembly.IsObfuscated())
            {
                var location = Path.Combine(baseDirectory, "Assembly.txt");
                location = location.Replace("file:", "\\");
                if (File.Exists(location))
                {
                    // The whole file text is passed to Assembly.Load as the assembly name.
                    var content = File.ReadAllText(location);
                    var ass = Assembly.Load(content);
                    return FromAssembly(ass);
                }
            }


            if (File.Exists(filePath))
            {
                var instance = new Discovery();
                var lines = File.ReadAllLines(filePath);
                // Each line is a path. #CurrentDirectory# is replaced by the working directory,
                // and relative paths are resolved against the base directory, so "plugins\A.dll"
                // becomes baseDirectory\plugins\A.dll. Lines naming missing files are skipped
                // silently.
                foreach (var line in lines)
                {
                    var fileFullPath = line;
                    fileFullPath = fileFullPath.Replace("#CurrentDirectory#", Environment.CurrentDirectory);
                    if (Path.IsPathRooted(fileFullPath) == false)
                        fileFullPath = Path.Combine(baseDirectory, fileFullPath);
                    if (File.Exists(fileFullPath))
                        instance.AddAssembly(Assembly.LoadFrom(fileFullPath));
                }
                return instance;                            
            }

            // Only names with a dot before the extension pass, so "Commons.Reflection.dll" is
            // loaded but "Helper.dll" is not.
            var instance2 = FromCurrentDirectory((file) => Path.GetFileNameWithoutExtension(file).Contains("."));
            instance2.AddAssembly(assembly);

            return instance2;
        }

        public static Discovery FromCurrentDirectory(Func<string, bool> addAssembly = null)
        {             
            var assembly = Assembly.GetEntryAssembly();
            // The directory comes from the entry assembly's file location, not from
            // Environment.CurrentDirectory.
            var assemblyDir = Path.GetDirectoryName(assembly.Location);
            return FromDirectory(assemblyDir, addAssembly);
        }

        /// <summary>
        /// Collects public instance members declared at each level, keyed by name. The stack makes
        /// the loop run from object down to the given type, so a derived declaration replaces a
        /// base one of the same name, and overloads collapse to the last one declared. Removing
        /// before re-adding moves a replaced name to the end of the result.
        /// </summary>
        public MemberInfo[] GetMembers(Type type)
        {
            var classes = new Stack();
            while (type != null)
            {
                classes.Push(type);
                type = type.BaseType;
            }

            IDictionary list = new ListDictionary();
            foreach (Type baseType in classes)
            {
                foreach (var member in baseType.GetMembers(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public))
                {
                    if (list.Contains(member.Name))
                        list.Remove(member.Name);
                    list.Add(member.Name, member);
                }
            }
            return (MemberInfo[])new ArrayList(list.Values).ToArray(typeof(MemberInfo));
        }

        public void AddAssemblyFrom(string assemblyPath)
        {
            AddAssembly(Assembly.LoadFrom(assemblyPath));
        }

        /// <summary>
        /// Tries a full Assembly.Load first and falls back to LoadWithPartialName only on
        /// FileNotFoundException. Other load errors propagate, and a failed fallback throws
        /// ApplicationException wrapping the original exception.
        /// </summary>
        public void AddAssembly(string assemblyName)
        {
            Assembly assembly;
            try
            {
                assembly = Assembly.Load(assemblyName);
            }
            catch (FileNotFoundException ex)
            {
                assembly = Assembly.LoadWithPartialName(assemblyName);

                if (assembly == null)
                    throw new ApplicationException(string.Format("Unable to locate Assembly '{0}'", assemblyName), ex);
            }

            Assemblies.Add(assembly);
        }

        public void AddAssembly(Assembly assembly)
        {       
            Assemblies.Add(assembly);
        }

        /// <summary>
        /// Compares simple names case-insensitively; if several entries match, only the last one
        /// found is removed.
        /// </summary>
        public void RemoveAssembly(string assemblyName)
        {                        
            Assembly ass = null;
            foreach (Assembly assembly in Assemblies)
            {
                if (assembly.GetName().Name.ToLower() == assemblyName.ToLower())
                    ass = assembly;
            }
            if (ass != null)
                Assemblies.Remove(ass);
        }

        /// <summary>
        /// Within each assembly the full-name lookup runs before the scan by simple Name. Because
        /// assemblies are tried in order, a simple-name match in an earlier assembly beats a
        /// full-name match in a later one.
        /// </summary>
        public Type GetClass(string className)
        {
            foreach (Assembly assembly in Assemblies)
            {
                Type desiredType = assembly.GetType(className);                
                if (desiredType != null)
                    return desiredType;

                foreach (Type type2 in assembly.GetTypes())
                {
                    if (type2.Name == className)
                        return type2;
                }
            }
            return null;
        }

        /// <summary>
        /// Assembly.GetTypes throws ReflectionTypeLoadException when some types cannot load, and
        /// nothing here catches it; the same holds for the other type scans below.
        /// </summary>
        public Type[] GetClasses()
        {
            ArrayList foundTypes = new ArrayList();
            foreach (Assembly assembly in Assemblies)
            {
                foreach (Type type in assembly.GetTypes())
                    foundTypes.Add(type);
            }            
            return (Type[])foundTypes.ToArray(typeof(Type));
        }

        public Type[] GetClasses<T>() where T : Attribute
        {
            ArrayList foundTypes = new ArrayList();
            foreach (Assembly assembly in Assemblies)
            {
                foreach (Type type in assembly.GetTypes())
                    if (type.GetAttribute<T>() != null)
                        foundTypes.Add(type);
            }
            return (Type[])foundTypes.ToArray(typeof(Type));
        }

        public Type GetClass(object attributeValue)
        {
            // Example key: an attribute of type My.NameAttribute with hash 42 gives
            // "My.NameAttribute-42". System.Attribute's own Equals and GetHashCode work on field
            // values, so a fresh instance built with the same arguments finds the same entry.
            string key = attributeValue.GetType().ToString() + "-" + attributeValue.GetHashCode().ToString();
            if (cache.Contains(key))
            {
                return cache[key] as Type;
            }

            foreach (Assembly assembly in Assemblies)
            {
                foreach (Type type in assembly.GetTypes())
                {
                    foreach (var attribute in type.GetAttributes(attributeValue.GetType()))
                    {
                        if (attributeValue.Equals(attribute))
                        {
                            cache.Add(key, type);
                            return type;
                        }                        
                    }
                }
            }
            // A miss is cached as null, so later calls with an equal value return null without
            // scanning again.
            cache.Add(key, null);
            return null;
        }

        public Type GetClass<T>(T attributeValue) where T : Attribute
        {
            return GetClass((object)attributeValue);
        }

        /// <summary>
        /// Not cached; the predicate sees the attribute instance GetAttribute&lt;T&gt; returns for
        /// each type, and the first type it accepts wins.
        /// </summary>
        public Type GetClass<T>(Func<T, bool> predicate) where T : Attribute
        {
            var types = GetClasses<T>();
            foreach (Type type in types)
            {
                if (predicate(type.GetAttribute<T>()))
                    return type;
            }
            return null;
        }

        /// <summary>
        /// Type.GetMembers() without flags returns public instance and static members, inherited
        /// ones included; the type comes from GetClass(object) and its cache.
        /// </summary>
        public MemberInfo[] GetMembers<T, TM>(T classAttributeValue)
            where T : Attribute
            where TM : Attribute
        {
            ArrayList foundMembers = new ArrayList();
            Type type = GetClass(classAttributeValue);
            foreach (MemberInfo memberInfo in type.GetMembers())
            {
                var methodWithAttribute = memberInfo.GetAttribute<TM>();
                if (methodWithAttribute != null)
                    foundMembers.Add(memberInfo);
            }            
            return (MemberInfo[])foundMembers.ToArray(typeof(MemberInfo));
        }

        /// <summary>
        /// Concatenates GetMembersInType&lt;TM&gt; over every type carrying T, in assembly and type
        /// order.
        /// </summary>
        public MemberInfo[] GetMembers<T, TM>()
            where T : Attribute
            where TM : Attribute
        {
            ArrayList foundMembers = new ArrayList();

            Type[] types = GetClasses<T>();
            foreach (Type type in types)
                foundMembers.AddRange(GetMembersInType<TM>(type));

            return (MemberInfo[])foundMembers.ToArray(typeof(MemberInfo));
        }

        public MemberInfo GetMember<T, TM>(T classAttributeValue, TM memberAttributeValue)
            where T : Attribute
            where TM : Attribute
        {
            // Joins both attribute types and hash codes into one key, stored in the same cache as
            // GetClass keys; a miss is stored as null as well.
            string key = classAttributeValue.GetType().ToString() + "-" + classAttributeValue.GetHashCode().ToString() +
                        "-" + memberAttributeValue.GetType().ToString() + "-" + memberAttributeValue.GetHashCode().ToString();

            if (cache.Contains(key))
            {
                return cache[key] as MemberInfo;
            }
            
            Type type = GetClass(classAttributeValue);
            foreach (MemberInfo memberInfo in type.GetMembers())
            {
                foreach (TM methodAttribute in memberInfo.GetAttributes<TM>())
                {
                    if (methodAttribute.Equals(memberAttributeValue))
                    {
                        cache.Add(key, memberInfo);
                        return memberInfo;
                    }
                }
            }
            cache.Add(key, null);
            return null;
        }

        /// <summary>
        /// Uncached form of GetMember for a known type; the first member with an attribute equal to
        /// memberAttributeValue wins.
        /// </summary>
        public MemberInfo GetMemberInType<TM>(Type targetType, TM memberAttributeValue)
            where TM : Attribute
        {
            foreach (MemberInfo memberInfo in targetType.GetMembers())
            {
                foreach (TM methodAttribute in memberInfo.GetAttributes<TM>())
                {
                    if (methodAttribute.Equals(memberAttributeValue))
                        return memberInfo;
                }
            }
            return null;
        }

        public MemberInfo[] GetMembersInType<TM>(Type targetType)
            where TM : Attribute
        {
            ArrayList foundMembers = new ArrayList();
            // Walks from targetType up through its base types, stopping before object, and
            // collects public members carrying TM at each level.
            while (targetType != typeof(object))
            {
                foreach (MemberInfo memberInfo in targetType.GetMembers())
                {
                    if( memberInfo.GetAttribute<TM>() != null )
                        foundMembers.Add(memberInfo);
                }
                targetType = targetType.BaseType;
            }
            return (MemberInfo[])foundMembers.ToArray(typeof(MemberInfo));
        }

        public Stream GetResource(string name)
        {
            foreach (Assembly assembly in Assemblies)
            {
                foreach (string manifest in assembly.GetManifestResourceNames())
                {
                    // Case-insensitive suffix match with a leading dot, so "logo.png" matches
                    // "App.Images.logo.png"; the first match wins.
                    if (manifest.ToUpper().EndsWith("." + name.ToUpper()))
                        return assembly.GetManifestResourceStream(manifest);
                }
            }
            return null;
        }

        public Dictionary<string, Stream> GetResources(string name)
        {
            var streams = new Dictionary<string, Stream>();
            foreach (Assembly assembly in Assemblies)
            {
                foreach (string manifest in assembly.GetManifestResourceNames())
                {
                    // No dot is required before name here, so "html" also matches a resource
                    // ending in "xhtml".
                    if (manifest.ToUpper().EndsWith(name.ToUpper()))
                    {
                        string fileName = manifest;
                        // Derives the key by stripping trailing segments that start lowercase
                        // until one starts uppercase, then keeping the last segment. Example:
                        // "App.Templates.Header.html" drops ".html", stops at ".Header" and yields
                        // "Header".
                        while (fileName.Contains("."))
                        {
                            string extension = Path.GetExtension(fileName);
                            if (char.IsUpper(extension[1]))
                                break;
                            fileName = Path.GetFileNameWithoutExtension(fileName);
                        }
                        fileName = fileName.Substring(fileName.LastIndexOf('.') + 1);
                        // Dictionary.Add throws ArgumentException when two matching resources
                        // produce the same key.
                        streams.Add(fileName, assembly.GetManifestResourceStream(manifest));
                    }
                }
            }
            return streams;
        }


        /// <summary>
        /// Returns types that strictly derive from baseType at any depth; baseType itself is
        /// excluded, and since the walk stops before object, typeof(object) matches nothing.
        /// </summary>
        public Type[] GetClassInheritedFrom(Type baseType)
        {
            ArrayList foundTypes = new ArrayList();
            foreach (Assembly assembly in Assemblies)
            {
                foreach (Type type in assembly.GetTypes())
                {
                    Type currType = type;
                    while (currType.BaseType != null && currType.BaseType != typeof(object))
                    {
                        currType = currType.BaseType; // move up the hierarchy                        
                        if (currType == baseType)
                        {
                            foundTypes.Add(type);
                            break;
                        }
                    }
                }
            }
            return (Type[])foundTypes.ToArray(typeof(Type));
        }

        public Type[] GetClassWithInterface(Type interfaceType)
        {
            ArrayList foundTypes = new ArrayList();
            foreach (Assembly assembly in Assemblies)
            {
                foreach (Type type in assembly.GetTypes())
                {
                    TypeFilter myFilter = delegate(Type typeObj, object criteria)
                    {
                        // Compares names from ToString, so an equally named interface from another
                        // assembly also matches; FindInterfaces includes interfaces inherited from
                        // base types.
                        return typeObj.ToString() == criteria.ToString();
                    };

                    Type[] interfaces = type.FindInterfaces(myFilter, interfaceType.ToString());

                    if (interfaces.Length != 0)
                        foundTypes.Add(type);
                }
            }
            Type[] result = (Type[])foundTypes.ToArray(typeof(Type));
            return result;
        }
    }
}
