/*
 * Tests class discovery by attribute value, by base class and by interface, over an assembly or
 * over a folder of dlls. Also covers the assembly resolver that searches parent folders, and
 * Reflector's get and set by member name with value conversion. ScreenAttribute, the screen
 * classes and Entity are fixtures, so discovery over this assembly has known results. Plugin dlls
 * are emitted with Reflection.Emit into fresh temp folders, and the resolver runs in a separate
 * AppDomain that is unloaded afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Commons.Reflection;
using Xunit;

/// <summary>
/// AttributeTargets.All lets one attribute mark both classes and methods, as SaleScreen and Save
/// show. Name is the value discovery matches on.
/// </summary>
[AttributeUsage(AttributeTargets.All)]
public class ScreenAttribute : Attribute
{
    public string Name;
    public ScreenAttribute(string name) { Name = name; }
}

public interface IReport { }
public class ScreenBase { }
[Screen("sale")] public class SaleScreen : ScreenBase, IReport { [Screen("save")] public void Save() { } }
/// <summary>
/// BuyScreen derives from ScreenBase only through SaleScreen and implements IReport through it too.
/// </summary>
[Screen("buy")] public class BuyScreen : SaleScreen { }

public enum Kind { Cash, Card }
public class Entity
{
    public int Count;
    public int? Limit { get; set; }
    public Kind Kind { get; set; }
    public string Name { get; } = "n";
}

public class ReflectionTests
{
    /// <summary>
    /// Each access builds a new Discovery, so tests share no instance.
    /// </summary>
    static Discovery Discovery => Discovery.FromAssembly(typeof(ReflectionTests).Assembly);

    [Fact]
    public void DiscoveryFindsClassesAndMembersByAttributeValue()
    {
        var discovery = Discovery;
        Assert.Equal(typeof(BuyScreen), discovery.GetClass(new ScreenAttribute("buy")));
        Assert.Null(discovery.GetClass(new ScreenAttribute("none")));
        Assert.Equal(typeof(SaleScreen), discovery.GetClass<ScreenAttribute>(a => a.Name == "sale"));
        // Only the two screen classes carry the attribute. Sorting by name length and reversing
        // puts SaleScreen (10 letters) before BuyScreen (9).
        Assert.Equal(new[] { typeof(SaleScreen), typeof(BuyScreen) }, discovery.GetClasses<ScreenAttribute>().OrderBy(t => t.Name.Length).Reverse());
        // Finds the class marked sale, then its member marked save.
        Assert.Equal("Save", discovery.GetMember(new ScreenAttribute("sale"), new ScreenAttribute("save")).Name);
        Assert.Equal(typeof(SaleScreen), discovery.GetClass("SaleScreen"));
    }

    [Fact]
    public void DiscoveryFindsSubclassesAtAnyDepthAndImplementersOfAnInterface()
    {
        var discovery = Discovery;
        Assert.Equal(new[] { typeof(BuyScreen), typeof(SaleScreen) }, discovery.GetClassInheritedFrom(typeof(ScreenBase)).OrderBy(t => t.Name));
        Assert.Equal(new[] { typeof(BuyScreen), typeof(SaleScreen) }, discovery.GetClassWithInterface(typeof(IReport)).OrderBy(t => t.Name));
    }

    static string EmitPlugin(string folder, string name)
    {
        var assemblyName = new AssemblyName(name);
        // Save access with a folder lets builder.Save write the dll there. The module's file name
        // equals the name given to Save, so that one module becomes the saved dll.
        var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Save, folder);
        // The type is created before saving so it is part of the written dll.
        builder.DefineDynamicModule(name, name + ".dll").DefineType("Plugin.Thing", TypeAttributes.Public).CreateType();
        builder.Save(name + ".dll");
        return Path.Combine(folder, name + ".dll");
    }

    static string NewFolder(params string[] parts)
    {
        // A unique refl-prefixed folder with any parts as nested subfolders. CreateDirectory makes
        // every level.
        return Directory.CreateDirectory(Path.Combine(new[] { Path.GetTempPath(), "refl" + Guid.NewGuid().ToString("N") }.Concat(parts).ToArray())).FullName;
    }

    [Fact]
    public void DiscoveryLoadsDllsOfAFolder()
    {
        var folder = NewFolder();
        // A random assembly name avoids clashing with an assembly already loaded under the same
        // name.
        EmitPlugin(folder, "DiscoveryPlugin" + Guid.NewGuid().ToString("N"));
        Assert.Equal("Plugin.Thing", Discovery.FromDirectory(folder).GetClass("Thing").FullName);
        // The filter is asked about each file. Returning false loads none, so no classes are
        // found.
        Assert.Empty(Discovery.FromDirectory(folder, file => false).GetClasses());
    }

    [Fact]
    public void ResolverLoadsMissingAssemblyFromNearestParentFolderAndNamesTheFoldersWhenNotFound()
    {
        var app = NewFolder("app", "bin");
        // lib lies two levels above bin, beside app, so the resolver must climb from app/bin to
        // find it.
        var lib = Directory.CreateDirectory(Path.Combine(app, "..", "..", "lib")).FullName;
        var name = "ResolverPlugin" + Guid.NewGuid().ToString("N");
        var file = EmitPlugin(lib, name);
        // The resolver's handler stays subscribed for good, so it runs in its own domain.
        var domain = AppDomain.CreateDomain("resolver", null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            // Values cross into the other domain through SetData and GetData because the callback
            // is a static method run there.
            domain.SetData("root", app);
            domain.SetData("name", name);
            domain.DoCallBack(ResolveInDomain);
            Assert.Equal(Path.GetFullPath(file), Path.GetFullPath((string)domain.GetData("location")));
            Assert.Contains("Couldn't resolve assembly reference 'NoSuchAssembly42'", (string)domain.GetData("error"));
        }
        finally { AppDomain.Unload(domain); }
    }

    /// <summary>
    /// Runs inside the child domain. It sets up the resolver from root with lib as an extra parent
    /// folder, loads the emitted assembly by name and stores its location, then stores the failure
    /// text for an unknown name.
    /// </summary>
    static void ResolveInDomain()
    {
        var domain = AppDomain.CurrentDomain;
        var resolver = new AssemblyResolver((string)domain.GetData("root"));
        resolver.ParentFolders.Add("lib");
        // Initialize comes after ParentFolders is filled, so lib is already configured when the
        // first Load needs it.
        resolver.Initialize();
        domain.SetData("location", Assembly.Load((string)domain.GetData("name")).Location);
        try { Assembly.Load("NoSuchAssembly42"); }
        catch (Exception e) { domain.SetData("error", e.ToString()); }
    }

    [Fact]
    public void ReflectorSetsAndGetsMembersByNameConvertingTheValue()
    {
        var entity = new Entity();
        // "5" is converted to int for a field, the long 7 to int? for a property, and "Card" is
        // parsed to the enum.
        Reflector.SetMemberValue(entity, "Count", "5");
        Reflector.SetMemberValue(entity, "Limit", 7L);
        Reflector.SetMemberValue(entity, "Kind", "Card");
        Assert.Equal(5, Reflector.GetMemberValue(entity, "Count"));
        Assert.Equal(7, entity.Limit);
        Assert.Equal(Kind.Card, entity.Kind);
        // null clears a nullable member.
        Reflector.SetMemberValue(entity, "Limit", null);
        Assert.Null(entity.Limit);
    }

    [Fact]
    public void ReflectorReportsUnknownMembersOnlyWhenAskedOrStrict()
    {
        var entity = new Entity();
        // An unknown name gives null unless the strict flag is true, which throws
        // ApplicationException. SetMemberValues likewise skips Missing but still sets Count.
        Assert.Null(Reflector.GetMemberValue(entity, "Missing"));
        Assert.Throws<ApplicationException>(() => Reflector.GetMemberValue(entity, "Missing", true));
        Reflector.SetMemberValues(entity, new Dictionary<string, object> { { "Count", "3" }, { "Missing", 1 } });
        Assert.Equal(3, entity.Count);
        Assert.Throws<ApplicationException>(() => Reflector.SetMemberValues(entity, new Dictionary<string, object> { { "Missing", 1 } }, true));
        // Properties come before fields among the keys: Limit, Kind, Name, then Count.
        Assert.Equal(new[] { "Limit", "Kind", "Name", "Count" }, Reflector.GetMemberValues(entity).Keys);
    }
}
