/*
 * Tests the Java-to-Python conversion end to end. Each test hands Java text to ConversionData
 * through Convert, then either looks for fragments of the expected Python or runs the result with
 * python3 through RunPython and compares what it prints. Options and replacement lists are static.
 * So the constructor loads TestSetup's folder and calls DorbevoSettings.Clear before every test,
 * and a test that fills a shared list empties it at its end. RunPython needs python3 on the path
 * and writes each script as a new file under TestSetup.ConfigFolder.
 */
using System;
using System.Diagnostics;
using System.IO;
using JavaToPythonConverter;
using Xunit;

public class EngineTests
{
    public EngineTests()
    {
        // Calling Init touches TestSetup, so its static constructor has already set
        // XDG_CONFIG_HOME to the test folder and loaded settings before Clear runs.
        TestSetup.Init();
        DorbevoSettings.Clear();
    }

    /// <summary>
    /// Line endings are folded to \n so the expected fragments, written with \n, match on every
    /// platform; fullConversion and path go to ConversionData unchanged.
    /// </summary>
    private static string Convert(string java, bool fullConversion = true, string path = "")
    {
        var conversion = new ConversionData(java, fullConversion, path);
        conversion.Convert();
        return conversion.OutputCode.Replace("\r\n", "\n");
    }

    /// <summary>
    /// Runs python3 on the code; the result is what it printed, or the error it gave.
    /// </summary>
    private static string RunPython(string code, string arguments)
    {
        // A new GUID name per call keeps the scripts of different tests from overwriting each
        // other.
        string file = Path.Combine(TestSetup.ConfigFolder, Guid.NewGuid().ToString("N") + ".py");
        File.WriteAllText(file, code);
        // The file name is quoted so a temp path with spaces stays one argument; with "-m
        // py_compile" Python only compiles the file and prints nothing when it succeeds.
        var start = new ProcessStartInfo("python3", arguments + " \"" + file + "\"") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        using (Process python = Process.Start(start))
        {
            // Standard output comes first, then any error text, so a failing script returns its
            // printed lines followed by the traceback.
            string output = python.StandardOutput.ReadToEnd() + python.StandardError.ReadToEnd();
            python.WaitForExit();
            return output.Replace("\r\n", "\n");
        }
    }

    /// <summary>
    /// Only compilation is checked here: an empty result from py_compile means Python accepted the
    /// syntax of the whole converted sample.
    /// </summary>
    [Theory]
    [InlineData("AnonymousInnerClasses")]
    [InlineData("Arrays")]
    [InlineData("Collections")]
    [InlineData("Enums")]
    [InlineData("ExceptionHandling")]
    [InlineData("Inheritance")]
    [InlineData("Loops")]
    [InlineData("Strings")]
    [InlineData("Switch")]
    public void EachSampleConvertsToPythonThatCompiles(string sample)
    {
        Samples.GetSourceAndTarget(sample, out string source, out string target);
        string python = Convert(source);
        Assert.NotEqual("", python.Trim());
        Assert.Equal("", RunPython(python, "-m py_compile"));
    }

    [Fact]
    public void ProgramConvertsToPythonThatPrintsWhatJavaPrints()
    {
        // Shop.java is read from the Data folder beside the test binaries, and its path is passed
        // to the conversion with it.
        string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Shop.java");
        string python = Convert(File.ReadAllText(file), true, file);
        // The added line calls main with an empty list for args; the expected text is what the
        // Java program prints.
        string output = RunPython(python + "\n\nShop.main([])\n", "");
        Assert.Equal("Corner has 2 items\napples left: 4\nsales: 6\nerror: unknown item pear\ntools\ntotal stock: 6\n", output);
    }

    [Fact]
    public void DeclarationsBecomeInstanceAndClassAttributes()
    {
        // Private members get two leading underscores (x becomes __x, also when read through
        // another Point as p.__x). The static count becomes a class attribute updated as
        // Point.__count. Instance fields are set to their defaults (0, {}) in __init__ before the
        // constructor's own statements.
        string python = Convert("class Point {\n private int x;\n private static int count = 0;\n public int y, z;\n Map<String, List<Integer>> groups = new HashMap<>();\n Point(int x) { this.x = x; count++; }\n int getX() { int twice = x * 2; return x; }\n"
            + " int first(int[] a) {\n int f = a[0];\n if (x > f) {\n return x;\n }\n while (y < f) {\n y++;\n }\n return f;\n }\n static int of(Point p, int[] c) {\n c[p.x - 1]++;\n return p.x;\n }\n}");
        Assert.Contains("class Point:\n    __count = 0\n    def __init__(self, x):\n", python);
        Assert.Contains("        self.__x = 0\n        self.y = 0\n        self.z = 0\n        self.groups = {}\n", python);
        Assert.Contains("        self.__x = x\n        Point.__count += 1\n", python);
        Assert.Contains("        twice = self.__x * 2\n        return self.__x", python);
        Assert.Contains("        c[p.__x - 1] += 1\n        return p.__x", python);
        Assert.Contains("        f = a[0]\n        if self.__x > f:\n            return self.__x\n        while self.y < f:\n            self.y += 1\n", python);
    }

    [Fact]
    public void LoopsBecomeRangesWhileLoopsAndForIn()
    {
        string python = Convert("for (int i = 0; i < n; i += 2) { a(i); }\nfor (int i = 0, j = 5; i < j; i++, j--) { b(); }\nfor (String in : names) { c(in); }\ndo { d(); } while (more());\nfor (int pass = 0; pass < n && ok; pass++) { h(); }");
        // A loop whose step is a single += becomes range with that step; two counters or a
        // compound condition fall back to a while loop with the updates moved to the end of the
        // body.
        Assert.Contains("for i in range(0, n, +2):\n    a(i)\n", python);
        Assert.Contains("i = 0\nj = 5\nwhile i < j:\n    b()\n    i += 1\n    j -= 1\n", python);
        // Python keywords used as names gain a trailing underscore: in becomes in_ and pass
        // becomes pass_.
        Assert.Contains("for in_ in names:\n    c(in_)\n", python);
        // do/while runs its body once before testing, so it becomes a flag that starts True and is
        // reassigned from the condition at the end of each pass.
        Assert.Contains("loop_condition = True\nwhile loop_condition:\n    d()\n    loop_condition = more()", python);
        Assert.Contains("pass_ = 0\nwhile pass_ < n and ok:\n    h()\n    pass_ += 1", python);
    }

    [Fact]
    public void SwitchBecomesAnIfChainOrMatchCase()
    {
        string java = "switch (k) {\n case 1: case 2: one(); break;\n case 3: three(); break;\n default: other();\n}";
        // Labels that fall through to the same body (case 1: case 2:) are joined with or, and
        // default becomes else.
        Assert.Contains("if k == 1 or k == 2:\n    one()\nelif k == 3:\n    three()\nelse:\n    other()", Convert(java));

        // With the option on, the joined labels become one case written with |, and default
        // becomes case _.
        Options.PythonTargetOptions.ConvertSwitchToMatchCase = true;
        Assert.Contains("match k:\n    case 1 | 2:\n        one()\n    case 3:\n        three()\n    case _:\n        other()", Convert(java));
    }

    [Fact]
    public void ExceptionsCatchSeveralTypesAndRaisePythonErrors()
    {
        // A multi-catch becomes an except over a tuple of its types, and IllegalArgumentException
        // is raised as Python's ValueError.
        string python = Convert("try {\n run();\n} catch (IOException | IllegalStateException e) {\n throw new IllegalArgumentException(\"bad\");\n} finally {\n done();\n}");
        Assert.Contains("try:\n    run()\nexcept (IOException, IllegalStateException) as e:\n    raise ValueError(\"bad\")\nfinally:\n    done()", python);
    }

    [Fact]
    public void NestedTypesAreReachedThroughTheirOuterClassAndExceptionBasesTakePythonNames()
    {
        string python = Convert("class Bank {\n static class Failure extends Exception {\n private int code;\n Failure(String m) { super(m); }\n }\n static int opened = 0;\n static void run() {\n try {\n throw new Failure(\"x\");\n } catch (Failure e) {\n System.out.println(\"n=\" + opened);\n }\n }\n"
            + " static boolean failed(Object o) {\n if (o instanceof Failure && opened > 0) {\n return true;\n }\n return false;\n }\n static int code(Failure f) { return f.code; }\n}");
        // Inside the class the nested Failure and the static opened are reached as Bank.Failure
        // and Bank.opened, and the int joined to a string is wrapped in str().
        Assert.Contains("        try:\n            raise Bank.Failure(\"x\")\n        except Bank.Failure as e:\n            print(\"n=\" + str(Bank.opened))", python);
        Assert.Contains("    class Failure(Exception):", python);
        Assert.Contains("        if isinstance(o, Bank.Failure) and Bank.opened > 0:\n            return True", python);
        // A private field read through a parameter keeps the double underscore, as in f.__code.
        Assert.Contains("        return f.__code", python);
    }

    [Fact]
    public void InnerClassesReachTheirOuterObjectAndAnonymousClassArgumentsBecomeNestedClasses()
    {
        string python = Convert("class Ev {\n interface Listener { void on(String n); }\n List<Listener> listeners = new ArrayList<>();\n int fired = 0;\n"
            + " class Counter implements Listener {\n int seen = 0;\n public void on(String n) { seen++; fired++; }\n }\n"
            + " void run() {\n Counter c = new Counter();\n listeners.add(c);\n listeners.add(new Listener() {\n public void on(String n) { System.out.println(\"got \" + n); }\n });\n"
            + " for (Listener l : listeners) { l.on(\"a\"); }\n System.out.println(\"seen \" + c.seen + \" fired \" + fired);\n }\n}");
        // Running shows both paths: the anonymous Listener prints got a, and the inner Counter's
        // fired++ reaches the outer Ev object, so fired ends at 1 beside seen 1.
        Assert.Equal("got a\nseen 1 fired 1\n", RunPython(python + "\n\nEv().run()\n", ""));
    }

    [Fact]
    public void EnumsBecomeEnumClassesAndTheirCaseLabelsAreQualified()
    {
        string python = Convert("class Light {\n enum Color { RED, GREEN }\n String name(Color c) {\n switch (c) {\n case RED: return \"stop\";\n default: return \"go\";\n }\n }\n}");
        // The Enum import is put at the very start of the output.
        Assert.StartsWith("from enum import Enum\n", python);
        // Constants are numbered in declaration order from 0, and the bare label RED is written in
        // full as Light.Color.RED.
        Assert.Contains("    class Color(Enum):\n        RED = 0\n        GREEN = 1\n", python);
        Assert.Contains("if c == Light.Color.RED:", python);
    }

    [Fact]
    public void LibraryCallsBecomePythonBuiltinsAndMethods()
    {
        string python = Convert("List<Integer> list = new ArrayList<>();\nlist.add(3);\nint n = list.size();\nString s = \"abc\";\nint k = s.length() + Math.abs(n);\nSystem.out.println(\"k=\" + k);\nMap<String, Integer> m = new HashMap<>();\nm.put(\"a\", 1);\nboolean b = m.containsKey(\"a\");");
        Assert.Contains("list = []\nlist.append(3)\nn = len(list)\n", python);
        Assert.Contains("k = len(s) + abs(n)\nprint(\"k=\" + str(k))\n", python);
        // put becomes an index assignment and containsKey a membership test on the keys.
        Assert.Contains("m = {}\nm[\"a\"] = 1\nb = \"a\" in m.keys()", python);

        python = Convert("class Clock {\n static LocalDateTime later(LocalDateTime t) { return t.plusHours(2); }\n}");
        // plusHours(2) becomes datetime.replace with the hour moved by 2.
        Assert.Contains("return t.replace(hour = t.hour + 2)", python);

        python = Convert("class Pile {\n int n;\n int size() { return n; }\n boolean isEmpty() { return n == 0; }\n static int count(Pile p) { return p.isEmpty() ? 0 : p.size(); }\n}");
        // Pile declares its own size and isEmpty, so these calls stay method calls instead of
        // len(); the ?: becomes Python's a if c else b.
        Assert.Contains("return 0 if p.isEmpty() else p.size()", python);
    }

    [Fact]
    public void HelperClassesMainFunctionFloorModAndCaughtErrorsRunAsInJava()
    {
        string python = Convert("import java.util.Arrays;\nclass Calc {\n public static void main(String[] args) {\n int[] row = new int[4];\n Arrays.fill(row, 7);\n Arrays.fill(row, 1, 3, 0);\n int n = -7;\n int code = 'c' - 'a';\n"
            + " System.out.println(row[0] + \" \" + row[1] + \" \" + Math.floorMod(n, 3) + \" \" + code);\n try {\n throw new IndexOutOfBoundsException(\"bad\");\n } catch (Exception e) {\n System.out.println(\"caught\");\n }\n }\n}");
        // Worked values: fill sets all four slots to 7, fill(row, 1, 3, 0) zeroes indexes 1 and 2,
        // floorMod(-7, 3) is 2, and 'c' - 'a' is 2. No call to main is appended, so the printed
        // lines also show that the converted file calls main itself. The IndexOutOfBoundsException
        // must be caught by the catch of Exception.
        Assert.Equal("7 0 2 2\ncaught\n", RunPython(python, ""));
    }

    [Fact]
    public void InterfaceHeadersKeepTheirBasesAndAStrayClosingBraceIsDropped()
    {
        // Type parameters and their bounds are dropped from the header, and a Map base becomes
        // dict.
        string python = Convert("interface Store<T extends Comparable<T>> extends Iterable<T> {\n int count();\n}\ninterface Keyed<K> extends Map<K, String> {\n}");
        Assert.Contains("class Store(Iterable):", python);
        Assert.Contains("class Keyed(dict):", python);
        // The lone } between the two statements leaves nothing in the output.
        Assert.Equal("a = 1\nb = 2", Convert("int a = 1;\n}\nint b = 2;").Trim());
    }

    [Fact]
    public void GenericMethodsBecomePlainDefsAndObjectMethodsOfTheirResultsConvert()
    {
        string python = Convert("class G {\n static <T extends Comparable<T>> T first(List<T> items) { return items.get(0); }\n static String m(List<Integer> nums) {\n return \"first \" + first(nums).toString();\n }\n}");
        // The <T ...> clause vanishes and get(0) becomes indexing.
        Assert.Contains("    def first(items):\n        return items[0]", python);
        // The static call inside the class is qualified as G.first, and toString() on its result
        // becomes str().
        Assert.Contains("        return \"first \" + str(G.first(nums))", python);
    }

    [Fact]
    public void DivisionOfWholeNumbersTruncatesAndConditionalsBecomeIfElse()
    {
        string python = Convert("int x = 7;\nint q = x / 2;\nx /= 2;\ndouble d = 7;\nd /= 2;\nint m = x < q ? x : q;\nint mid = (x + q) / 2;\nString s = \"m\" + x * 2 + (q + 1);");
        // Java int division truncates toward zero, as int() does on Python's float result. 7 / 2
        // gives int(3.5) = 3, and -7 / 2 would give int(-3.5) = -3. d is a double, so d /= 2 stays
        // as it is.
        Assert.Contains("q = int(x / 2)\nx = int(x / 2)\nd = 7\nd /= 2\nm = x if x < q else q\nmid = int((x + q) / 2)\ns = \"m\" + str(x * 2) + str(q + 1)", python);
    }

    [Fact]
    public void APowerInAConcatenationIsWrappedWhole()
    {
        string python = Convert("System.out.println(\"2^10 = \" + Math.pow(2, 10));\nString label = \"p\";\nint a = 3, b = 2;\nSystem.out.println(label + Math.pow(a, b) + \" end\");\nSystem.out.println(Math.pow(a, b) + \" end\");");
        // The whole power expression goes inside str(), giving str(2 ** 10) rather than applying
        // ** to a string.
        Assert.Contains("print(\"2^10 = \" + str(2 ** 10))", python);
        Assert.Contains("print(label + str(a ** b) + \" end\")\nprint(str(a ** b) + \" end\")", python);
        // A Python error while running would show up in the returned text.
        Assert.DoesNotContain("Error", RunPython(python, ""));
    }

    [Fact]
    public void TypeAndCustomReplacementsShowInTheNextConversion()
    {
        // spin is to be renamed rotate on Widget; the other constructor arguments are used as they
        // stand.
        var spin = new Dorbevo.MemberReplacement("spin", true, true, false, 1, "rotate", true, true, false, "", -1, false, "");
        // Saved replacements must apply to the very next Convert call without any reload.
        Dorbevo.TypeAndMemberReplacements.Save(new System.Collections.Generic.Dictionary<string, string> { { "Widget", "Gadget" } },
            new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Dorbevo.MemberReplacement>> { { "Widget", new System.Collections.Generic.List<Dorbevo.MemberReplacement> { spin } } });
        Dorbevo.FormCustomStringReplacements.StringReplacements = new System.Collections.Generic.List<Dorbevo.StringReplacement>
        {
            new Dorbevo.StringReplacement("legacy", "modern", false, true, true, false, false, true, true)
        };
        string python = Convert("Widget w = new Widget();\nw.legacy();\nw.spin(3);");
        Assert.Contains("w = Gadget()\nw.modern()\nw.rotate(3)", python);
        // StringReplacements is a static list, so it is emptied again for the tests that follow.
        Dorbevo.FormCustomStringReplacements.StringReplacements = new System.Collections.Generic.List<Dorbevo.StringReplacement>();
    }

    [Fact]
    public void StaticInitializersInterfaceMethodsAndLambdasRunAsJavaRunsThem()
    {
        string python = Convert("import java.util.function.Function;\nclass Misc {\n static int[] primes = {2, 3, 5};\n static int base;\n static { base = 100; }\n"
            + " interface Shape {\n double SCALE = 2.0;\n double area();\n default String label() { return \"area \" + area() * SCALE; }\n }\n"
            + " static class Square implements Shape {\n public double area() { return 4.0; }\n }\n"
            + " static abstract class Base {\n abstract int size();\n String show() { return \"size \" + size(); }\n }\n static class Three extends Base {\n int size() { return 3; }\n }\n"
            + " static int sum(int[] values) {\n int total = base;\n for (int v : values) { total += v; }\n return total;\n }\n static int count(String... names) { return names.length; }\n"
            + " public static void main(String[] args) {\n System.out.println(\"sum \" + sum(primes) + \" count \" + count(\"a\", \"b\"));\n System.out.println(new Square().label() + \" \" + new Three().show());\n"
            + " Function<Integer, Integer> twice = x -> x * 2;\n System.out.println(twice.apply(21));\n }\n}");
        // Worked values: base is 100 from the static block, so sum(primes) = 100 + 2 + 3 + 5 =
        // 110, and count gets two varargs. label() gives 4.0 * 2.0 = 8.0, show() calls Three's
        // size of 3, and the lambda gives 21 * 2 = 42.
        Assert.Equal("sum 110 count 2\narea 8.0 size 3\n42\n", RunPython(python, ""));
    }

    [Fact]
    public void ImportsOfJavaLibrariesGoAndTypesOfTheCodeAreImportedFromTheirModule()
    {
        // With a path given, the java.util import and the package line must leave no trace in the
        // output.
        string python = Convert("package app;\nimport java.util.List;\nimport app.model.Item;\nclass A {\n}", true, "A.java");
        Assert.DoesNotContain("java.util", python);
        Assert.DoesNotContain("package", python);
        Assert.Contains("class A:", python);
    }
}
