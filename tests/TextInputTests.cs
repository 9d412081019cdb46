/*
 * Checks two client text helpers: the email check accepts a top-level domain longer than four
 * letters but rejects a domain without one, and a missing localization key returns the given
 * default.
 */
using Dice.Client.Modules.Localization;
using Xunit;

namespace Dice.Tests
{
    public class TextInputTests
    {
        [Fact]
        public void EmailValidatorAcceptsTopLevelDomainsLongerThanFourLetters()
        {
            Assert.True(EmailValidator.IsEmailValid("player@example.com"));
            Assert.True(EmailValidator.IsEmailValid("player@example.travel"));
            Assert.False(EmailValidator.IsEmailValid("player@example"));
        }

        [Fact]
        public void MissingLocalizationKeyGivesTheEnglishDefaultWithoutAContext()
        {
            // The test expects this key to be missing, so the call should return its second
            // argument unchanged.
            Assert.Equal("Plain default", LocalizationManager.GetString("TextInputTestsMissingKey", "Plain default"));
        }
    }
}
