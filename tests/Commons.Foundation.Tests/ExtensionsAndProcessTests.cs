/*
 * Exercises the Commons.Foundation helpers with xUnit facts. They cover joining name-keyed values,
 * slicing and combining sequences, predicate index lookups, pairwise permutation, dictionary zip,
 * word splitting and placeholder replacement, reflection and expression helpers, and parsing of
 * process-start lines. Each fact builds small literal inputs and compares exact outputs, so the
 * expected arrays record each helper's ordering and edge cases. The nested Row, V, MarkAttribute
 * and Marked helpers are the only things the facts share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Commons.Foundation;
using Xunit;

public class ExtensionsAndProcessTests
{
    /// <summary>
    /// Target row of FullJoin: judging by the assertions, Name takes the shared key, First the left
    /// value and Second the right value.
    /// </summary>
    class Row : NamedObject, IValueTuple<int?>
    {
        public int? First { get; set; }
        public int? Second { get; set; }
    }

    static NameNumberValue V(string name, int value) => new NameNumberValue { Name = name, Value = value };

    [Fact]
    public void FullJoinPairsValuesByNameWithNullWhereOneSideLacksIt()
    {
        var rows = new[] { V("a", 1), V("b", 2) }.FullJoin<NameNumberValue, Row>(new[] { V("b", 20), V("c", 30) }).ToList();
        // A null int? concatenates as an empty string, so "a:1:" has no right value and "c::30" no
        // left value; only "b" has both.
        Assert.Equal(new[] { "a:1:", "b:2:20", "c::30" }, rows.Select(r => r.Name + ":" + r.First + ":" + r.Second));
    }

    [Fact]
    public void EnumerableHelpersSliceCombineAndRejectAmbiguousGet()
    {
        var items = new[] { "a", "b", "c" };
        Assert.Equal(new[] { "a" }, items.Before("b"));
        Assert.Equal(new[] { "c" }, items.After("b"));
        // Each item is paired with the one before it, and the seed "0" stands before the first:
        // ("0","a"), ("a","b"), ("b","c").
        Assert.Equal(new[] { "0a", "ab", "bc" }, items.Combine("0", (x, y) => x + y));
        // Two items match, so Get throws rather than picking one. The message ends with each match
        // on its own tab-indented, dash-prefixed line, joined by CRLF.
        var e = Assert.Throws<InvalidOperationException>(() => items.Get(s => s != "b"));
        Assert.EndsWith("\t-a\r\n\t-c", e.Message);
        // No match gives null, not an exception.
        Assert.Null(items.Get(s => s == "z"));
    }

    [Fact]
    public void IndexOfWithPredicateGivesMinusOneWithoutMatchAndLastIndexOfGivesTheLastMatch()
    {
        Assert.Equal(-1, new[] { 0, 5 }.IndexOf(x => x > 10));
        Assert.Equal(2, new[] { 7, 3, 7 }.LastIndexOf(x => x == 7));
    }

    [Fact]
    public void PermuatePairsEachItemWithEveryOtherButNotWithItself()
    {
        // With two items there are exactly two ordered pairs, each item first once, and no item
        // paired with itself.
        Assert.Equal(new[] { "1-2", "2-1" }, new[] { 1, 2 }.Permuate().Select(p => p[0] + "-" + p[1]));
    }

    [Fact]
    public void DictionaryZipVisitsEveryKeyOfBothSides()
    {
        var seen = new List<string>();
        new Dictionary<string, int> { { "a", 1 }, { "b", 2 } }
            .Zip(new Dictionary<string, int> { { "b", 3 }, { "c", 4 } }, (k, x, y) => seen.Add(k + x + y));
        // A key found on one side only is passed with 0 for the missing value: "a10" lacks a right
        // value and "c04" a left one.
        Assert.Equal(new[] { "a10", "b23", "c04" }, seen);
    }

    [Fact]
    public void StringUtilSplitsWordsAndReplacesProperties()
    {
        // The uppercase run "XML" stops before the capital that starts "File", and the digit forms
        // its own word.
        Assert.Equal(new[] { "parse", "XML", "File", "2" }, StringUtil.GetWords("parseXMLFile2"));
        // Text between a pair of "$" delimiters is taken as a property name and replaced by the
        // callback's result; text outside stays as it is.
        Assert.Equal("a[x]b[y]", StringUtil.ReplaceProperties("a$x$b$y$", "$", p => "[" + p + "]"));
    }

    class MarkAttribute : Attribute { public int Level; }
    /// <summary>
    /// Run asserts the check is true while Run itself is executing; called directly from the test
    /// method, the same check gives false.
    /// </summary>
    class Marked { [Mark(Level = 2)] public int Value; [Mark] public string Text { get; set; } public void Run() { Assert.True(ReflectionCallerExtensions.IsCalledFromMethod<Marked>(m => m.Run())); } }

    [Fact]
    public void ReflectionAndExpressionExtensionsFindMembersAndNames()
    {
        // Text carries Mark with the default Level 0, so only Value passes the Level == 2 filter.
        Assert.Equal(new[] { "Value" }, typeof(Marked).GetMembersWithAttribute<MarkAttribute>(a => a.Level == 2).Select(m => m.Name));
        Assert.True(typeof(Row).IsInheritedFrom(typeof(NamedObject)));
        Assert.Equal(typeof(int), typeof(int?).GetGenericTypeParameter());
        System.Linq.Expressions.Expression<Func<Marked, string>> text = m => m.Text;
        Assert.Equal("Text", text.GetPropertyName());
        System.Linq.Expressions.Expression<Action<Marked>> run = m => m.Run();
        Assert.Equal("Run", run.GetMethodName());
        // Calling Run makes its inner assertion execute.
        new Marked().Run();
        Assert.False(ReflectionCallerExtensions.IsCalledFromMethod<Marked>(m => m.Run()));
    }

    [Fact]
    public void ProcessLineGivesWorkingDirectoryQuotedProgramArgumentsAndEnvironment()
    {
        // The "#" comment and the blank line are skipped, leaving one entry. In the last line, the
        // text before ">" is the working directory, then comes the quoted program path (the space
        // is kept) and its arguments. After "|" come comma-separated NAME=VALUE pairs, each split
        // only at its first "=", so B keeps "x=y".
        var info = ProcessUtil.ParseProcessStartInfoLines(new[] { "# comment", " ", @"C:\w>""C:\a b\x.exe"" -v|A=1,B=x=y" }).Single();
        Assert.Equal(@"C:\w", info.WorkingDirectory);
        Assert.Equal(@"C:\a b\x.exe", info.FileName);
        Assert.Equal("-v", info.Arguments);
        Assert.Equal("1", info.EnvironmentVariables["A"]);
        Assert.Equal("x=y", info.EnvironmentVariables["B"]);

        // The two-argument overload takes the arguments first and the file name second.
        var given = ProcessUtil.ParseProcessStartInfo("run now", "tool.exe");
        Assert.Equal("tool.exe", given.FileName);
        Assert.Equal("run now", given.Arguments);
    }
}
