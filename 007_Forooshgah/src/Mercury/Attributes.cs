using System;
using System.Windows.Input;

namespace Mercury.Framework
{
    /// <summary>Names a settings class (or entity) in the settings store.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class EntityInfoAttribute : Attribute
    {
        public string Name { get; set; }
        public bool HasKey { get; set; } = true;
    }

    /// <summary>Names a property of a settings class in the settings store.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EntityPropertyInfoAttribute : Attribute
    {
        public string Name { get; set; }
    }

    /// <summary>Binds a screen method to a keyboard shortcut.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class KeyMappingAttribute : Attribute
    {
        public KeyMappingAttribute(Key key, ModifierKeys modifiers)
        {
            Key = key;
            Modifiers = modifiers;
        }
        public Key Key { get; }
        public ModifierKeys Modifiers { get; }
    }

    /// <summary>Marks an entity property that is not stored.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TransientAttribute : Attribute { }
}
