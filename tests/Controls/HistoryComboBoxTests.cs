/*
 * Tests HistoryComboBox with an in-memory provider that counts saves. For each string, Enter sets
 * the box's text and calls UpdateHistoryStrings, then it returns the item list, so each test reads
 * the history after a series of entries. The tests cover most-recent-first order, case handling,
 * the MaxHistoryCount limit and blank text.
 */
using System.Collections.Specialized;
using System.Linq;

using Valnenix.Controls;
using Xunit;

namespace Valnenix.Tests.Controls
{
    public class HistoryComboBoxTests
    {
        class Provider : IHistoryComboBoxProvider
        {
            public StringCollection Strings { get; } = new StringCollection();
            /// <summary>
            /// Saves counts Save calls so the tests can check that the box saves after each kept
            /// entry.
            /// </summary>
            public int Saves;
            public void Load() { }
            public void Save() { Saves++; }
        }

        readonly Provider provider = new Provider();
        readonly HistoryComboBox box = new HistoryComboBox();

        public HistoryComboBoxTests()
        {
            box.HistoryProvider = provider;
        }

        string[] Enter(params string[] texts)
        {
            foreach (string text in texts)
            {
                // As if typed: the item list would otherwise turn "A" into a matching "a".
                box.Items.Clear();
                box.Text = text;
                box.UpdateHistoryStrings();
            }
            return box.Items.Cast<string>().ToArray();
        }

        [Fact]
        public void MostRecentComesFirstAndTheProviderSavesEachTime()
        {
            // Each entry moves to the front: a, then b a, then c b a, then a c b, then c a b.
            Assert.Equal(new[] { "c", "a", "b" }, Enter("a", "b", "c", "a", "c"));
            Assert.Equal(5, provider.Saves);
            Assert.Equal(new[] { "c", "a", "b" }, provider.Strings.Cast<string>().ToArray());
        }

        [Fact]
        public void IgnoreCaseMakesEntriesDifferingInCaseOneEntryWithTheNewestCasing()
        {
            // Without IgnoreCase, a and A are kept as two entries.
            Assert.Equal(new[] { "A", "a" }, Enter("a", "A"));

            // From A a, entering x gives x A a; then a replaces the first case-insensitive match,
            // A, with the new casing and moves it to the front, giving a x a.
            box.IgnoreCase = true;

            // Only the first match moves to the front; a later duplicate stays.
            Assert.Equal(new[] { "a", "x", "a" }, Enter("x", "a"));
        }

        [Fact]
        public void OnlyMaxHistoryCountEntriesAreKept()
        {
            box.MaxHistoryCount = 2;

            // With a limit of 2, entering c pushes out the oldest entry, a.
            Assert.Equal(new[] { "c", "b" }, Enter("a", "b", "c"));
        }

        [Fact]
        public void BlankTextIsKeptOnlyWhenAllowed()
        {
            // The blank text is skipped without a save, so only the entry a counts.
            Enter("a", "");
            Assert.Equal(1, provider.Saves);

            // Passing true allows the blank text, which then goes to the front.
            box.UpdateHistoryStrings(true);

            Assert.Equal(new[] { "", "a" }, box.Items.Cast<string>().ToArray());
        }
    }
}
