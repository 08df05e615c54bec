/*
 * Keeps a string key/value context for diagnostics: per-thread Properties, a shared AllProperties
 * map whose keys carry a thread-name prefix, and a per-thread stack of scopes recording which keys
 * were set so EndScope can clear them. Set updates both maps, raises PropertySet, then checks the
 * BreakOn rule; on the first full match it raises Matched or breaks into the debugger. StartScope
 * and EndScope must be paired on the same thread, which RunInScope and DiagnosticsScope do.
 * GetAllString supplies the context text that ExceptionInfo records.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Commons.Foundation
{
    public class Diagnostics
    {
        /// <summary>
        /// ThreadStatic fields start null on every thread, so they are reached through lazily
        /// creating properties below; a ThreadStatic field initializer would run only for the first
        /// thread.
        /// </summary>
        [ThreadStatic]
        static IDictionary properties;
        /// <summary>
        /// Shared by all threads; this class writes it under sharedLock.
        /// </summary>
        public static IDictionary AllProperties = new ListDictionary();
        [ThreadStatic]
        public static List<string> keptProperties;
        /// <summary>
        /// Set by BreakOn; while null, Set skips the match check.
        /// </summary>
        public static IDictionary Break;
        /// <summary>
        /// Static rather than per thread, so the break fires once across all threads until Reset
        /// clears it.
        /// </summary>
        private static bool breaked;
        [ThreadStatic]
        static List<List<string>> _propertyScopes;

        /// <summary>
        /// Keys set while a thread has no open scope are recorded here, in one list shared by all
        /// threads.
        /// </summary>
        static List<string> rootPropertyScope = new List<string>();
        static readonly object sharedLock = new object();
        [ThreadStatic]
        public static string CurrentThreadName;
        public static List<string> KeptProperties
        {
            get
            {
                if (keptProperties == null)
                    keptProperties = new List<string>();
                return keptProperties;
            }
        }

        public static event Action<string, string> PropertySet;

        public static IDictionary Properties
        {
            get
            {
                if (properties == null)
                    properties = new ListDictionary();
                return properties;
            }
        }

        static List<List<string>> propertyScopes
        {
            get
            {
                if (_propertyScopes == null)
                    _propertyScopes = new List<List<string>>();
                return _propertyScopes;
            }
        }

        /// <summary>
        /// The innermost open scope of this thread, or the shared root scope when none is open.
        /// </summary>
        static List<string> currentScope
        {
            get
            {
                if (propertyScopes.Count > 0)
                    return propertyScopes[propertyScopes.Count - 1];
                else
                    return rootPropertyScope;
            }
        }

        public static event ThreadStart Matched;

        /// <summary>
        /// Parses text like "a=1;b=2" into the Break rule after cutting everything from the first
        /// carriage return; empty text or text starting with a carriage return leaves the previous
        /// rule unchanged.
        /// </summary>
        public static void BreakOn(string propertiesString)
        {
            if (propertiesString == "") return;

            int idx = propertiesString.IndexOf('\r');
            if (idx == 0) return; // stop TextBox's extra invoke in debug
            Break = new ListDictionary();

            // Remove last "\r\n" of the text if it is safe
            if (idx != -1)
                propertiesString = propertiesString.Substring(0, idx);

            string[] parts = propertiesString.Split(';');
            foreach (var prop in parts)
            {
                int index = prop.IndexOf('=');
                string key = prop.Substring(0, index);
                string value = prop.Substring(index + 1);
                Break.Add(key, value);
            }
        }

        /// <summary>
        /// A null value removes the key instead of storing it, but PropertySet is still raised with
        /// that null value.
        /// </summary>
        public static void Set(string key, string value)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            if (value == null)
            {
                Remove(key);
            }
            else
            {
                Properties[key] = value;
                lock (sharedLock)
                {
                    // The shared copy is keyed with the prefix from GetKeyName, so the same key
                    // set from two named threads is kept twice.
                    AllProperties[GetKeyName(key)] = value;

                    // Recording the key in the current scope lets EndScope remove it later; a key
                    // set repeatedly is listed once.
                    if (!currentScope.Contains(key))
                        currentScope.Add(key);
                }
            }
            if (PropertySet != null)
                PropertySet(key, value);
            if (Break == null) return;
            // The rule matches only when every Break entry is present in this thread's Properties
            // with an equal string value; an empty Break therefore matches on any Set.
            bool rule = true;
            foreach (DictionaryEntry b in Break)
                if (!Properties.Contains(b.Key) || Properties[b.Key].ToString() != b.Value.ToString())
                {
                    rule = false;
                    break;
                }
            // Debugger.Break is used only when no handler is attached to Matched.
            if (!breaked & rule)
            {
                breaked = true;
                if (Matched != null)
                    Matched();
                else
                    Debugger.Break();
            }
        }

        /// <summary>
        /// Prefixes the key with CurrentThreadName if set, otherwise with the thread's own name
        /// unless it is unnamed or one of the excluded names; e.g. thread "Worker" and key "id"
        /// give "Worker-id".
        /// </summary>
        static string GetKeyName(string key)
        {
            string a = "";
            if (CurrentThreadName != null)
                a = CurrentThreadName + "-";
            else if (Thread.CurrentThread.Name != null && Thread.CurrentThread.Name != "TestRunnerThread" && !Thread.CurrentThread.Name.EndsWith("ExecuteNodes"))
                a = Thread.CurrentThread.Name + "-";
            return a + key;
        }

        /// <summary>
        /// Reads the calling method's parameters through a stack trace and stores values, in order,
        /// under the names of its primitive or string parameters; other parameters consume no
        /// value, and supplying fewer values than such parameters throws IndexOutOfRangeException.
        /// </summary>
        public static void SetParameters(params string[] values)
        {
            StackTrace s = new StackTrace();
            var m = s.GetFrame(1).GetMethod();
            int i = 0;
            foreach (var p in m.GetParameters())
                if (p.ParameterType.IsPrimitive || p.ParameterType == typeof(string))
                    Set(p.Name, values[i++]);
        }

        static string GetString(IDictionary dictionary)
        {
            string s = "";
            foreach (DictionaryEntry pair in dictionary)
                s += pair.Key + "=" + pair.Value + ";";

            // Builds "k1=v1;k2=v2"; TrimEnd removes the separator after the last pair, and an
            // empty dictionary yields an empty string.
            return s.TrimEnd(';');
        }

        public static string GetString()
        {
            return GetString(Properties);
        }

        public static string GetAllString()
        {
            return GetString(AllProperties);
        }

        /// <summary>
        /// Unlists the key from the current scope only; a key recorded in an outer scope stays
        /// listed there.
        /// </summary>
        public static void Remove(string key)
        {
            lock (sharedLock)
            {
                currentScope.Remove(key);
                Properties.Remove(key);
                AllProperties.Remove(GetKeyName(key));
            }
        }

        /// <summary>
        /// Clears all the given properties (including those defined as kept property) 
        /// </summary>
        public static void Reset()
        {
            // Clears this thread's Properties and scope stack, and for everyone the shared map,
            // the root scope and the break state; this thread's kept keys are left as they are.
            Properties.Clear();
            lock (sharedLock)
            {
                AllProperties.Clear();
                propertyScopes.Clear();
                rootPropertyScope.Clear();
            }
            Break = null;
            breaked = false;
        }

        public static void StartScope()
        {
            List<string> scope = new List<string>();

            //Save properties from parent scope
            var savedProperties = new ListDictionary();
            foreach (string key in rootPropertyScope)
                savedProperties.Add(key, AllProperties[key]);

            // Keys kept by an earlier EndScope(false) leave Properties when the next scope starts,
            // and are then forgotten.
            foreach (string key in KeptProperties)
                Properties.Remove(key);
            KeptProperties.Clear();

            propertyScopes.Add(scope);
        }

        public static void EndScope()
        {
            EndScope(true);
        }

        /// <summary>
        /// With remove true, each key set in the innermost scope leaves Properties and the shared
        /// map; with false, the keys stay and are listed as kept until the next StartScope. Either
        /// way the scope is popped.
        /// </summary>
        public static void EndScope(bool remove)
        {
            // Throws on an unmatched call rather than touching the root scope.
            if (propertyScopes.Count == 0)
                throw new ApplicationException("Extra EndScope call");

            foreach (string key in currentScope)
                if (remove)
                {
                    Properties.Remove(key);
                    lock (sharedLock)
                        AllProperties.Remove(GetKeyName(key));
                }
                else
                    KeptProperties.Add(key);
            propertyScopes.Remove(currentScope);
        }

        /// <summary>
        /// On success the scope's keys are removed; on an exception they stay in place, so
        /// GetAllString still includes them when the exception is reported, and the exception is
        /// rethrown.
        /// </summary>
        public static void RunInScope(Action action)
        {
            StartScope();
            try
            {
                action();
                EndScope();
            }
            catch
            {
                EndScope(false);
                throw;
            }
        }
    }

    /// <summary>
    /// Opens a scope on construction and ends it with removal on Dispose, for a using block; it
    /// must be disposed on the thread that created it.
    /// </summary>
    public class DiagnosticsScope : IDisposable
    {
        #region IDisposable Members

        public DiagnosticsScope()
        {
            Diagnostics.StartScope();
        }
        public void Dispose()
        {
            Diagnostics.EndScope();
        }

        #endregion
    }
}
