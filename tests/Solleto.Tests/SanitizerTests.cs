/*
 * Checks how Sanitizer cleans configuration values and reads booleans from the environment:
 * SOLLETO_ values lose surrounding whitespace and a trailing slash, labels and other variables
 * pass through unchanged, and a boolean read falls back to its default only when the variable is
 * unset.
 */
using System;
using Solleto;
using Xunit;

namespace Solleto.Tests
{
    public class SanitizerTests
    {
        [Fact]
        public void SolletoValuesAreTrimmedButLabelsAreLeftAsGiven()
        {
            Assert.Equal("host.example", Sanitizer.Sanitize("SOLLETO_CONTROLLER_HOST", "  host.example/ \n"));
            Assert.Equal(" a:b, c:d ", Sanitizer.Sanitize("SOLLETO_LABELS", " a:b, c:d "));
            Assert.Equal(" other ", Sanitizer.Sanitize("OTHER_VARIABLE", " other "));
        }

        [Fact]
        public void BooleansAreReadByTheTrueValues()
        {
            // Surrounding spaces are trimmed before the value is matched against true.
            Environment.SetEnvironmentVariable("SOLLETO_TEST_FLAG", " true ");
            Assert.True(Sanitizer.GetSanitizedEnvironmentVariableAsBoolean("SOLLETO_TEST_FLAG"));
            Environment.SetEnvironmentVariable("SOLLETO_TEST_FLAG", "no");
            Assert.False(Sanitizer.GetSanitizedEnvironmentVariableAsBoolean("SOLLETO_TEST_FLAG"));
            // The default stands only for an absent value: SOLLETO_DISABLE_MONITOR=false turns the monitor on.
            Assert.False(Sanitizer.GetSanitizedEnvironmentVariableAsBoolean("SOLLETO_TEST_FLAG", true));
            // Setting null removes the variable, so the default applies.
            Environment.SetEnvironmentVariable("SOLLETO_TEST_FLAG", null);
            Assert.True(Sanitizer.GetSanitizedEnvironmentVariableAsBoolean("SOLLETO_TEST_FLAG", true));
        }
    }
}
