using JavaToPythonConverter;
using Xunit;

public class SamplesTests
{
    [Fact]
    public void SampleNameGivesItsJavaSource()
    {
        Samples.GetSourceAndTarget("Enums", out string source, out string target);
        Assert.Contains("public enum SimpleEnum", source);
        Assert.Contains("FOO(\"Foo\")", source);
        Assert.Equal("", target);

        Samples.GetSourceAndTarget("NoSuchSample", out source, out target);
        Assert.Equal("", source);
    }
}
