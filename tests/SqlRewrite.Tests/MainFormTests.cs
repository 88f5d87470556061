/*
 * Drives the main window the way a user would, reaching its private controls through reflection.
 * The tests pick an input case, click the transfer button and read the output text box, then check
 * the rewritten SQL and the list of alternatives in the output combo box. The second test runs
 * several actions in a row on one form, so each step starts from the state the previous one left
 * behind.
 */
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace SqlRewrite.Tests
{
    /// <summary>
    /// The window as a user drives it: pick a case, press Go, read the output.
    /// </summary>
    public class MainFormTests
    {
        /// <summary>
        /// Looks up a private instance field of mainForm by its name and casts it to T. If the name
        /// is wrong, GetField returns null and the call throws; if the field holds another type,
        /// the cast throws.
        /// </summary>
        static T Control<T>(mainForm form, string name)
        {
            return (T)typeof(mainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// The case index is zero-based, so Go(form, 3) selects the fourth entry, the "Case4" of
        /// the first test's name.
        /// </summary>
        static string Go(mainForm form, int caseIndex)
        {
            Control<ComboBox>(form, "inputCaseCombo").SelectedIndex = caseIndex;
            Control<Button>(form, "transferButton").PerformClick();
            return Control<TextBox>(form, "outputText").Text;
        }

        [Fact]
        public void Case4_gives_the_union_all_split_of_its_sample()
        {
            using (mainForm form = new mainForm())
            {
                form.Show();
                string output = Go(form, 3).ToLowerInvariant();

                Assert.Matches(@"b\.kind = 'first'[\s\S]*union all[\s\S]*b\.kind = 'second'", output);
                // One entry is expected here: the single alternative that rule 4 produces for this
                // sample.
                Assert.Equal(new object[] { "alternative_sql #1" }, Control<ComboBox>(form, "outputCaseCombo").Items.Cast<object>());
            }
        }

        [Fact]
        public void Choosing_another_alternative_shows_it_and_failures_are_reported()
        {
            using (mainForm form = new mainForm())
            {
                form.Show();
                Go(form, 7);
                ComboBox alternatives = Control<ComboBox>(form, "outputCaseCombo");
                Assert.Equal(3, alternatives.Items.Count);
                // Selecting the second alternative alone should replace the output text, with no
                // further button click. White space is stripped before the check, so layout does
                // not matter.
                alternatives.SelectedIndex = 1;
                Assert.Contains("fromempa,(selectf1,f2fromt1)b,", Regex.Replace(Control<TextBox>(form, "outputText").Text, @"\s", ""));

                Assert.Contains("syntax error", Go(form, 11));

                Control<ComboBox>(form, "inputCaseCombo").SelectedIndex = 0;
                // With the input cleared, no alternative is produced, and the output shows only
                // the fixed message checked below.
                Control<TextBox>(form, "inputText").Text = "";
                Control<Button>(form, "transferButton").PerformClick();
                Assert.Equal("No alter sql created", Control<TextBox>(form, "outputText").Text);
            }
        }
    }
}
