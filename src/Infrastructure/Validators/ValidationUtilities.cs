/*
 * Format checks for rule identifiers and rule names, each returning false for null or empty input
 * before a regular expression is applied.
 */
using System.Text.RegularExpressions;

namespace NationalInstruments.Skyline.AssetPerformanceManagementRuleEngine.Infrastructure.Validators
{
    internal static class ValidationUtilities
    {
        /// <summary>
        /// Needs at least two characters, any non-whitespace first and then only lowercase hex
        /// digits, so "a1" and "x12" pass while "a" and "aB" fail.
        /// </summary>
        private const string RuleIdentifierRegex = "^[^\\s][0-9a-f]+$";
        /// <summary>
        /// A letter first, then letters, digits, underscore, hyphen or space: "Rule-1 a" passes,
        /// "1rule" fails.
        /// </summary>
        private const string RuleNameRegex = @"^[A-Za-z][A-Za-z0-9_\- ]*$";

        public static bool IsRuleIdValid(string ruleId)
        {
            return IsValid(ruleId, RuleIdentifierRegex);
        }

        private static bool IsValid(string input, string pattern)
        {
            if (string.IsNullOrEmpty(input))
            {
                return false;
            }

            var regex = new Regex(pattern);
            return regex.IsMatch(input);
        }

        public static bool IsRuleNameValid(string ruleName)
        {
            return IsValid(ruleName, RuleNameRegex);
        }
    }
}
