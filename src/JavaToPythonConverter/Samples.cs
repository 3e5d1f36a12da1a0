/*
 * Maps a sample name to embedded Java source text used as demonstration input for the converter,
 * and supplies menu labels for samples. GetSourceAndTarget parses the name into the Sample enum
 * and calls the matching source method. Each source method returns a verbatim string, in which a
 * doubled quote stands for one quote in the Java text. The target output stays empty.
 */
using System;

namespace JavaToPythonConverter
{
    static class Samples
    {
        /// <summary>
        /// Both outputs are set to empty first so that every return path assigns them. A name that
        /// Enum.TryParse rejects (it is case-sensitive here) returns with both still empty.
        /// AddSamples passes enum names such as "ExceptionHandling", which parse back to the same
        /// member.
        /// </summary>
        public static void GetSourceAndTarget(string sampleStringValue, out string source, out string target)
        {
            source = "";
            target = "";

            Sample sample;

            if (!Enum.TryParse(sampleStringValue, out sample))
                return;

            // A Sample value with no case below leaves source empty.
            switch (sample)
            {
                case Sample.AnonymousInnerClasses: source = AnonymousInnerClassesSource(); break;
                case Sample.Collections: source = CollectionsSource(); break;
                case Sample.Arrays: source = ArraysSource(); break;
                case Sample.Enums: source = EnumsSource(); break;
                case Sample.ExceptionHandling: source = ExceptionHandlingSource(); break;
                case Sample.Inheritance: source = InheritanceSource(); break;
                case Sample.Loops: source = LoopsSource(); break;
                case Sample.Strings: source = StringsSource(); break;
                case Sample.Switch: source = SwitchSource(); break;
            }
        }

        /// <summary>
        /// The name that the samples menu shows for a sample.
        /// </summary>
        public static string DisplayedName(Sample sample)
        {
            // Two-word names get a space, e.g. ExceptionHandling gives "Exception Handling". Every
            // other member uses its enum name, so Loops gives "Loops".
            switch (sample)
            {
                case Sample.AnonymousInnerClasses: return "Anonymous Inner Classes";
                case Sample.ExceptionHandling: return "Exception Handling";
                default: return sample.ToString();
            }
        }

        /// <summary>
        /// Covers a plain constant enum and an enum whose constants pass a string to a constructor
        /// that sets a final field.
        /// </summary>
        static string EnumsSource()
        {
            return
@"public enum SimpleEnum
{
	FOO,
	BAR
}

public enum ComplexEnum
{
	FOO(""Foo""),
	BAR(""Bar"");

	private final String value;

	ComplexEnum(String enumValue)
	{
		this.value = enumValue;
	}

	public void InstanceMethod()
	{
		//...
	}
}";
        }

        /// <summary>
        /// Declares a functional interface, assigns a lambda to a variable of that type, then
        /// invokes it.
        /// </summary>
        static string HiddenFunctionalInterfacesSource()
        {
            return
@"@FunctionalInterface
public interface FooFunctional
{
	void invoke();
}

public class UseFunctionalInterface
{
	void method()
	{
		FooFunctional funcVar = () -> voidMethod();
		funcVar.invoke();
	}
	void voidMethod()
	{
	}
}";
        }

        /// <summary>
        /// Array declarations as fields and as locals, with and without a size or initializer,
        /// two-dimensional types, and a jagged literal whose rows hold 4, 6 and 2 elements. Names
        /// such as z and e are never declared, because the text is conversion input rather than a
        /// compilable program.
        /// </summary>
        static string ArraysSource()
        {
            return
@"class TestArrays
{
	int[] x1;
	private z[] x2;
	private z[][] x3;
	private z[] x4 = new z[e];
	short[] x5 = new short[2];
	short[] x6 = new short[] {1,2};
	short[] x7 = {1,2};

	private void TestLocalArrays()
	{
		int[] x8;
		z[] x9;
		z[][] x10;
		z[] x11 = new z[e];
		short[] x12 = new short[2];
		short[] x13 = new short[] {1,2};
		short[] x14 = {1,2};

		int[][] javaRectangularArray = {
			{10, 20, 30 ,40},
			{50, 60, 70, 80, 90, 100},
			{110, 120}
		};
	}
}";
        }

        /// <summary>
        /// Two native method declarations with no body and no enclosing class.
        /// </summary>
        static string HiddenJavaNativeInterfaceSource()
        {
            return
@"private static native int A(String x, String y, String z);
private static native void B(String x, String y, String z);";
        }

        static string AnonymousInnerClassesSource()
        {
            return
@"@FunctionalInterface
public interface Functional
{
	void method();
}

public interface NonFunctional
{
	void method1();
	void method2(int i, boolean b);
}

public class ConversionOfAnonymousInnerClasses
{
	private void Test()
	{
		Functional funcVar = new Functional()
		{
			public void method()
			{
				someCode();
			}
		};

		NonFunctional localVar = new NonFunctional()
		{
			public void method1()
			{
				someCode();
			}
			public void method2(int i, boolean b)
			{
				someCode();
			}
		};
	}
}";
        }

        /// <summary>
        /// Seven switch statements on pivot. They cover stacked case labels, an empty case with
        /// break, cases that fall through into the next case or into default, and switches with no
        /// default.
        /// </summary>
        static string SwitchSource()
        {
            return
@"void TestSwitch()
{
	switch (pivot)
	{
		case 1:
			foo();
			break;
		case 2:
		case 3:
			bar();
			break;
		case 4:
			break;
		default:
			ack();
			break;
	}

	switch (pivot)
	{
		case 1:
			foo();
			break;
		case 2:
			bar();
			break;
		case 4:
			foo();
		default:
			ack();
			break;
	}

	switch (pivot)
	{
		case 1:
			foo();
		case 2:
			bar();
	}

	switch (pivot)
	{
		case 1:
			foo();
		case 2:
		case 3:
			bar();
			break;
	}

	switch (pivot)
	{
		case 1:
			foo();
		default:
			ack();
	}

	switch (pivot)
	{
		case 1:
			foo();
		case 2:
			bar();
		default:
			ack();
	}

	switch (pivot)
	{
		case 1:
		default:
			ack();
	}
}";
        }

        /// <summary>
        /// Calls common String methods on one variable: searching, length, substrings, prefix and
        /// suffix tests, case changes and stripping leading or trailing whitespace.
        /// </summary>
        static string StringsSource()
        {
            return
@"void StringMethods()
{
	String s;
	int i = s.indexOf(y);
	i = s.lastIndexOf(y);
	i = s.length();
	boolean b = s.contains(y);

	s = s.substring(i);
	s = s.substring(i, j);

	b = s.endsWith(y);
	b = s.startsWith(y);

	s = s.toLowerCase();
	s = s.toUpperCase();

	s = s.stripLeading();
	s = s.stripTrailing();
}";
        }

        /// <summary>
        /// A subclass calls the base constructor with super(0), then writes a base field and calls
        /// a base method through super inside a final method.
        /// </summary>
        static string InheritanceSource()
        {
            return
@"public class one
{
	public int baseField = 1;

	public one(int i)
	{
	}

	public void baseMethod()
	{
	}
}

public class two extends one
{
	public two()
	{
		super(0);
	}

	public final void method()
	{
		super.baseField = 2;
		super.baseMethod();
	}
}";
        }

        /// <summary>
        /// While and do-while loops with and without braces, for loops with one or two declared
        /// variables or with plain assignments and compound conditions, and for-each loops.
        /// </summary>
        static string LoopsSource()
        {
            return
@"void WhileLoops()
{
	while (while_condition)
		foo();

	while (while_condition)
	{
		foo();
	}
}

void DoWhileLoops()
{
	do
		foo();
	while (do_condition);

	do
	{
		foo();
	} while (do_condition);
}

void ForLoops()
{
	for (int i = 0; i < 10; i++)
	{
		foo();
	}

	for (int i = 0, j = 2; i < x; i++, j++)
	{
	}

	for (int j=9, k=1; j == k + 1 || j != k; j--, k++)
	{
		code;
	}

	for (i=9, j=1; i>0 && j<9; i--, j++)
	{
		code;
	}
}

void ForEachLoops()
{
	for (Foo f : FooList)
	{
	}

	for (Foo f : FooList)
		foo();
}";
        }

        /// <summary>
        /// Catch clauses with and without a variable name, multi-catch with and without names, and
        /// an empty try and finally.
        /// </summary>
        static string ExceptionHandlingSource()
        {
            return
@"void ExceptionHandling()
{
	try
	{
	}
	catch (Foo f)
	{
		throw new Foo();
	}
	catch (Bar)
	{
		throw new Bar();
	}
	catch (Exc1 e1 | Exc2 e2)
	{
		throw new FooAck();
	}
	catch (Exc3 | Exc4)
	{
		throw new AckBar();
	}
	finally
	{
	}
}";
        }

        /// <summary>
        /// Wraps file streams in buffered readers and writers with a named charset, then calls both
        /// the single-value overloads and the array-with-offset overloads of read and write.
        /// </summary>
        static string HiddenFileHandlingSource()
        {
            return
@"import java.io.*;

public class FileHandling
{
	public void TestOutput()
	{
		OutputStream fos = new FileOutputStream(new File(outputFile));
		BufferedWriter bw = new BufferedWriter(new OutputStreamWriter(fos, ""UTF8""));

		bw.write(i);
		bw.write(charArray, offset, length);
		String aString;
		bw.write(aString, offset, length);
		bw.close();
	}

	public void TestInput()
	{
		InputStream fis = new FileInputStream(new File(inputFile));
		BufferedReader br = new BufferedReader(new InputStreamReader(fis, ""unicode""));

		int i = br.read();
		i = br.read(charArray, offset, length);
		String s = br.readLine();
		br.close();
	}
}";
        }

        /// <summary>
        /// ArrayList and HashMap operations in two methods outside any class, with a list and a map
        /// built through Arrays.asList and Map.ofEntries.
        /// </summary>
        static string CollectionsSource()
        {
            return
@"import java.util.*;

private void Lists()
{
	ArrayList<Integer> myList = new ArrayList<Integer>(Arrays.asList(1, 2, 3));
	myList.add(x);
	myList.add(1, x);
	myList.remove(x);
	int i = myList.size();
	i = myList.indexOf(x);
	b = myList.contains(x);
	myList.remove(i);
	myList.clear();
	myList.set(i, y);
	y = myList.get(i);
	b = myList.isEmpty();
	otherList = myList.clone();
	myList.addAll(otherList);

	Collections.reverse(myList);
	Collections.sort(myList);
}

private void Dictionaries()
{
	HashMap<String, Integer> d = new HashMap<String, Integer>(Map.ofEntries(Map.entry(""a"", 1), Map.entry(""b"", 2)));
	d.put(x, y);
	y = d.get(x);
	d.remove(x);
	i = d.size();
	b = d.isEmpty();
	b = d.containsKey(x);
	b = d.containsValue(y);
	d.clear();
	z = d.keySet();
	x = d.values();
}";
        }

        static string HiddenAssignmentsWithinExpressionsSource()
        {
            return
@"";
        }
    }
}
