/*
 * Checks that a runtime built straight from script text with an ExampleHost runs a call and
 * returns its number.
 */
using ECMCommander.Scripting.JavaClient.Example;
using Xunit;

namespace ECMCommander.Scripting.JavaClient.Tests
{
    public class BuildTests
    {
        [Fact]
        public void ScriptsGivenAsTextRunThroughTheExampleHost()
        {
            var runtime = new JintRuntime(new ExampleHost(), new[] { "function add(a, b) { return a + b; }" });

            Assert.Equal(5, runtime.RunScript("add(2, 3)"));
        }
    }
}
