/*
 * Unit tests for general utilities. They cover delimited text files, scoped memoization, a
 * collection helper, parsing through a type's TryParse, text and wildcard helpers, epsilon
 * comparison of doubles, a sortable binding list, a single-thread task scheduler, host and URI
 * matching, replay of the last event to late subscribers, and finalization of a single-instance
 * guard. The test classes share no state. Within EvaluationCacheTests, a static call counter shows
 * how often a memoized function really ran. Each DelimitedFileTests instance works on its own
 * temporary file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Mivotor.Common.Utilities;
using Mivotor.Common.Utilities.Memoization;
using Xunit;

namespace Mivotor.Common.Utilities.Tests
{
    public class DelimitedFileTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file at once; xUnit makes a new instance for each test,
        /// so every test writes its own file, which Dispose deletes.
        /// </summary>
        readonly string m_Path = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(m_Path);
        }

        DelimitedFileWriter NewWriter()
        {
            // Three columns, a comma delimiter and the invariant culture, so 2.5 is written with a
            // dot and cannot be confused with the delimiter.
            var writer = new DelimitedFileWriter(m_Path, ",", 3, CultureInfo.InvariantCulture);
            // The header row is written first; the writer refuses a header once data rows exist.
            writer.WriteHeaderRow(new DelimitedFileRow { "Id", "Amount", "Name" });
            return writer;
        }

        [Fact]
        public void RowsWrittenAreReadBackByNameAndIndex()
        {
            using (var writer = NewWriter())
            {
                writer.AddRow();
                // The first row sets values by column name, and the second row sets them by
                // zero-based index.
                writer.SetInt("Id", 1);
                writer.SetNullableDouble("Amount", 2.5);
                // A value that contains the delimiter must come back whole, so the writer has to
                // protect it in the file.
                writer.SetString("Name", "Smith, John");
                writer.WriteRow();
                writer.AddRow();
                writer.SetInt(0, 2);
                // A null double is written as an empty field, and the reader returns it as null.
                writer.SetNullableDouble(1, null);
                writer.SetString(2, "Doe");
                writer.WriteRow();
            }

            // The header line holds the plain column names joined by the delimiter.
            Assert.Equal("Id,Amount,Name", File.ReadAllLines(m_Path)[0]);
            // Passing true makes the reader take the first line as column names, which
            // GetColumnName and the by-name getters then use.
            using (var reader = new DelimitedFileReader(m_Path, ",", true, CultureInfo.InvariantCulture))
            {
                Assert.True(reader.ReadRow());
                Assert.Equal("Amount", reader.GetColumnName(1));
                Assert.Equal(1, reader.GetInt("Id"));
                Assert.Equal(2.5, reader.GetNullableDouble("Amount"));
                Assert.Equal("Smith, John", reader.GetString("Name"));
                Assert.True(reader.ReadRow());
                Assert.Equal(2, reader.GetInt(0));
                Assert.Null(reader.GetNullableDouble(1));
                Assert.Equal("Doe", reader.GetString(2));
                // ReadRow returns false once the two data rows are used up.
                Assert.False(reader.ReadRow());
            }
        }

        [Fact]
        public void WriterKeepsColumnTypesOfTheFirstDataRow()
        {
            using (var writer = NewWriter())
            {
                writer.AddRow();
                writer.SetInt("Id", 1);
                writer.WriteRow();

                writer.AddRow();
                // The first data row made Id an int column, so a string is refused for it.
                Assert.Throws<InvalidDataException>(() => writer.SetString("Id", "x"));
                // An int column must get a value in every row.
                Assert.Throws<InvalidDataException>(() => writer.WriteRow());
                // An unknown column name and index 3 are both refused, since the header defines
                // only indexes 0 to 2.
                Assert.Throws<ArgumentException>(() => writer.SetInt("Missing", 1));
                Assert.Throws<ArgumentOutOfRangeException>(() => writer.SetInt(3, 1));
                Assert.Throws<InvalidOperationException>(() => writer.WriteHeaderRow(new DelimitedFileRow { "a", "b", "c" }));
            }
        }

        [Fact]
        public void ReaderRejectsBadValuesAndShortRows()
        {
            // The second data line holds only one of the two fields, and "abc" is not an integer.
            File.WriteAllLines(m_Path, new[] { "Id;Name", "abc;x", "1" });
            using (var reader = new DelimitedFileReader(m_Path, ";", true, CultureInfo.InvariantCulture))
            {
                Assert.True(reader.ReadRow());
                var error = Assert.Throws<InvalidDataException>(() => reader.GetInt("Id"));
                Assert.Equal("Value is not a valid 32 bit integer.", error.Message);
                Assert.Throws<ArgumentException>(() => reader.GetString("Other"));
                // The short row is refused by ReadRow itself, before any value is read.
                Assert.Throws<ArgumentException>(() => reader.ReadRow());
            }
        }
    }

    public class EvaluationCacheTests
    {
        /// <summary>
        /// Counts the real evaluations of Square and Twice, so the test can tell a cached result
        /// from a recomputed one.
        /// </summary>
        static int s_Calls;

        static int Square(int value)
        {
            s_Calls++;
            return value * value;
        }

        static int Twice(int value)
        {
            s_Calls++;
            return value * 2;
        }

        [Fact]
        public void ScopeMemoizesUntilDisposed()
        {
            // The counter is static, so it is reset before counting.
            s_Calls = 0;
            using (new EvaluationCacheScope())
            {
                Assert.Equal(9, EvaluationCache.Get(3, Square));
                Assert.Equal(9, EvaluationCache.Get(3, Square));
                // The second call with the same function and argument is served from the scope's
                // cache, so the counter stays at 1.
                Assert.Equal(1, s_Calls);
                // Another function with the same argument has its own entry.
                Assert.Equal(6, EvaluationCache.Get(3, Twice));
                Assert.Equal(2, s_Calls);
                // A nested scope without its own cache keeps using the outer one, so 3 squared is
                // still cached and the counter stays at 2.
                using (new EvaluationCacheScope())
                {
                    Assert.Equal(9, EvaluationCache.Get(3, Square));
                    Assert.Equal(2, s_Calls);
                }
                Assert.IsType<InMemoryEvaluationCache>(EvaluationCache.Current);
            }

            // Outside any scope, the current cache is a null cache that stores nothing, so both
            // calls evaluate again and the counter goes from 2 to 4.
            Assert.IsType<NullEvaluationCache>(EvaluationCache.Current);
            EvaluationCache.Get(3, Square);
            EvaluationCache.Get(3, Square);
            Assert.Equal(4, s_Calls);
        }

        [Fact]
        public void ExplicitCacheReplacesActiveOne()
        {
            var outer = new InMemoryEvaluationCache();
            using (new EvaluationCacheScope(outer))
            {
                EvaluationCache.Get("key", () => 1);
                // A scope given its own cache hides the outer cache's entry for "key", so the new
                // function's result 2 is returned.
                using (new EvaluationCacheScope(new InMemoryEvaluationCache()))
                {
                    Assert.Equal(2, EvaluationCache.Get("key", () => 2));
                }
                // After the inner scope ends, the outer cache is current again and returns its
                // stored 1 without calling the new function.
                Assert.Equal(1, EvaluationCache.Get("key", () => 3));
            }
            // A scope needs a cache when one is passed explicitly; null is refused.
            Assert.Throws<ArgumentNullException>(() => new EvaluationCacheScope(null));
        }

        [Fact]
        public void SameMethodOnAnotherObjectIsEvaluatedAgain()
        {
            var two = new Multiplier { Factor = 2 };
            var three = new Multiplier { Factor = 3 };
            using (new EvaluationCacheScope())
            {
                // The two delegates point to the same method but on different objects, so each has
                // its own entry: 4 times 2 gives 8, and 4 times 3 gives 12 rather than a cached 8.
                Assert.Equal(8, EvaluationCache.Get(4, two.Times));
                Assert.Equal(12, EvaluationCache.Get(4, three.Times));
            }
        }

        class Multiplier
        {
            public int Factor;

            public int Times(int value)
            {
                return value * Factor;
            }
        }
    }

    public class CollectionExtensionsTests
    {
        [Fact]
        public void SafeForEachPassesOnTheActionsOwnError()
        {
            int calls = 0;
            // Past a few calls the action gives up with another error, so a retrying loop ends.
            Action<int> action = item =>
            {
                if (++calls > 5)
                    throw new TimeoutException();
                throw new InvalidOperationException("refused");
            };

            // The action's own InvalidOperationException reaches the caller after a single call,
            // so SafeForEach neither retries the first item nor moves on to the second.
            Assert.Throws<InvalidOperationException>(() => new[] { 1, 2 }.SafeForEach(action));
            Assert.Equal(1, calls);
        }
    }

    public class ParseHelperTests
    {
        [Fact]
        public void ParsesThroughTheTypesTryParse()
        {
            int number;
            Assert.True(ParseHelper.TryParse("42", out number));
            Assert.Equal(42, number);
            // A failed parse sets the out value to the type's default, 0.
            Assert.False(ParseHelper.TryParse("4x", out number));
            Assert.Equal(0, number);

            double amount;
            // The culture overload reads the comma as the German decimal separator, so "1,5"
            // parses as 1.5.
            Assert.True(ParseHelper.TryParse("1,5", NumberStyles.Float, CultureInfo.GetCultureInfo("de-DE"), out amount));
            Assert.Equal(1.5, amount);

            object value;
            // The Type overload returns the parsed value boxed as the requested type, here the
            // decimal 7.
            Assert.True(ParseHelper.TryParse("7", typeof(decimal), out value));
            Assert.Equal(7m, value);
            // For object, which has no TryParse of its own, parsing fails and the out value is
            // null.
            Assert.False(ParseHelper.TryParse("x", typeof(object), out value));
            Assert.Null(value);
        }

        [Fact]
        public void ParsesEnumerationNames()
        {
            RangeExclusionOption option;
            Assert.True(ParseHelper.TryParse("StartAndEnd", out option));
            Assert.Equal(RangeExclusionOption.StartAndEnd, option);
            // A name that is not a member of the enumeration is refused.
            Assert.False(ParseHelper.TryParse("Middle", out option));

            object value;
            Assert.True(ParseHelper.TryParse("End", typeof(RangeExclusionOption), out value));
            Assert.Equal(RangeExclusionOption.End, value);
        }
    }

    public class TextTests
    {
        [Fact]
        public void WildcardsMatchWholeText()
        {
            // The question mark stands for exactly one character and the match covers the whole
            // text, so "A.cs" fails for lack of that character and "A.csxx" fails for one too
            // many.
            var regex = "*.cs?".WildcardToRegex();
            Assert.Matches(regex, "A.csx");
            Assert.DoesNotMatch(regex, "A.cs");
            Assert.DoesNotMatch(regex, "A.csxx");
            // Characters that are special in a regular expression, such as the plus sign, stay
            // literal, so "aab" does not match.
            Assert.DoesNotMatch("a+b*".WildcardToRegex(), "aab");

            // Wildcard takes a ready regular expression. Changing Pattern updates
            // RegularExpression, and an invalid pattern is refused with an ArgumentException.
            var wildcard = new Wildcard(@"^\d+$", "Numbers");
            Assert.Matches(wildcard.RegularExpression, "123");
            wildcard.Pattern = "^x$";
            Assert.DoesNotMatch(wildcard.RegularExpression, "123");
            Assert.Throws<ArgumentException>(() => new Wildcard("(", "bad"));
        }

        [Fact]
        public void DelimitedSplitKeepsQuotedFields()
        {
            // A delimiter inside quotes does not split, and the quoted field keeps its quotes.
            // With StringSplitOptions.None, the empty field between the two commas is kept.
            Assert.Equal(new[] { "a", "\"b,c\"", "", "d" }, "a,\"b,c\",,d".DelimitedSplit(',', StringSplitOptions.None));
            // The string-delimiter overload drops the empty field when RemoveEmptyEntries is
            // given.
            Assert.Equal(new[] { "a", "d" }, "a,,d".DelimitedSplit(",", StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void WordsAndLines()
        {
            Assert.True("concat cat".ContainsWord("CAT", StringComparison.OrdinalIgnoreCase));
            // "cat" inside "concat" is not a whole word, while the separate word in the first text
            // matches once case is ignored.
            Assert.False("concat".ContainsWord("cat", StringComparison.Ordinal));
            // Lines are at most 9 characters long. "one two" fits, but adding "three" would make
            // 13 characters. The double space is dropped, and a word longer than 9 characters is
            // cut into "abcdefghi" and "jkl".
            Assert.Equal(new[] { "one two", "three", "abcdefghi", "jkl" }, "one two  three abcdefghijkl".WrapLines(9));
        }

        [Fact]
        public void CasNumbersAreChecked()
        {
            Assert.True("50-00-0".IsValidCasId());
            Assert.True("7732-18-5".IsValidCasId());
            // The two ids differ only in their last digit, so that digit is checked against the
            // rest; a string with only two groups is refused.
            Assert.False("7732-18-4".IsValidCasId());
            Assert.False("10354-0".IsValidCasId());
        }

        [Fact]
        public void CompressedTextRoundTrips()
        {
            // Fifty copies of the same phrase give highly repetitive text, so the compressed form
            // must come out shorter.
            var text = string.Concat(Enumerable.Repeat("Retention time 1.234 min; ", 50));
            var compressed = text.Compress();
            Assert.True(compressed.Length < text.Length);
            Assert.Equal(text, compressed.Decompress());
            // The encoding overloads round-trip a character outside ASCII when both sides use the
            // same encoding.
            Assert.Equal("ä", "ä".Compress(System.Text.Encoding.Unicode).Decompress(System.Text.Encoding.Unicode));
        }

        [Fact]
        public void XPathEqualsIgnoresCase()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<r><s name='Blank'/><s name='SAMPLE'/><s name=\"it's\"/></r>");
            var context = new CaseInsensitiveXsltContext();
            // The expression built by the context matches "SAMPLE" against "sample" and ignores
            // case, so only the one element matches.
            Assert.Equal(1, doc.SelectNodes("//s[" + context.Expression("@name", "sample") + "]", context).Count);
            // A value that contains an apostrophe still matches, so the expression quotes values
            // that hold one.
            Assert.Equal(1, doc.SelectNodes("//s[" + context.Expression("@name", "IT'S") + "]", context).Count);
            Assert.True("//s[@name]".IsValidXPath());
            Assert.False("//s[".IsValidXPath());
        }

        [Fact]
        public void NumbersCompareWithinEpsilon()
        {
            // The tolerance is wider than the rounding error in 0.1 + 0.2 but narrower than the
            // difference of 0.01 between 0.31 and 0.3.
            Assert.True((0.1 + 0.2).EpsilonEquals(0.3));
            Assert.False(0.31.EpsilonEquals(0.3));
            Assert.True((0.3 - 1e-17).EpsilonGreaterOrEqual(0.3));
            Assert.False(0.2.EpsilonGreaterOrEqual(0.3));
            Assert.True(0.3.EpsilonLessOrEqual(0.3 - 1e-17));
        }
    }

    public class SortableBindingListTests
    {
        public class Item
        {
            public string Name { get; set; }
            public int Rank { get; set; }
        }

        [Fact]
        public void SortTogglesDirectionOnSameProperty()
        {
            // The items start in the name order b, a, c, and their ranks run opposite to the
            // alphabetical order of their names.
            var list = new SortableBindingList<Item>(new List<Item> { new Item { Name = "b", Rank = 2 }, new Item { Name = "a", Rank = 3 }, new Item { Name = "c", Rank = 1 } });
            list.Sort("Name");
            Assert.Equal("abc", string.Concat(list.Select(i => i.Name)));
            // Sorting by the same property a second time reverses the direction.
            list.Sort("Name");
            Assert.Equal("cba", string.Concat(list.Select(i => i.Name)));
            // A new property sorts ascending again: ranks 1, 2, 3 belong to c, b, a.
            list.Sort("Rank");
            Assert.Equal("cba", string.Concat(list.Select(i => i.Name)));
            Assert.Equal("Rank", list.SortingPropertyName);
            // An unknown property name is ignored, and the list keeps its previous sort property.
            list.Sort("Unknown");
            Assert.Equal("Rank", list.SortingPropertyName);
        }
    }

    public class SequentialTaskSchedulerTests
    {
        [Fact]
        public void TasksRunInOrderOnOneThread()
        {
            var order = new List<int>();
            var threads = new HashSet<int>();
            using (var scheduler = new SequentialTaskScheduler("test"))
            {
                var factory = new TaskFactory(scheduler);
                // Twenty tasks are queued in order; the lock protects the two collections in case
                // the tasks run on different threads.
                var tasks = Enumerable.Range(0, 20).Select(i => factory.StartNew(() =>
                {
                    lock (order)
                    {
                        order.Add(i);
                        threads.Add(Thread.CurrentThread.ManagedThreadId);
                    }
                })).ToArray();
                Assert.True(Task.WaitAll(tasks, 10000));
            }
            // The tasks ran in the order they were queued, all on one thread, and that thread is
            // not the test's own.
            Assert.Equal(Enumerable.Range(0, 20), order);
            Assert.Single(threads);
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, threads.Single());
        }
    }

    public class DiscoveryHelpersTests
    {
        [Fact]
        public void HostsMatchByShortNameWhateverAddressHoldsThem()
        {
            // The host is taken from the URI and compared by short name without regard to case, so
            // "lab1" matches the qualified "LAB1.example.org".
            Assert.True("net.tcp://lab1:1325/Discovery".IsHostMatch("LAB1.example.org"));
            // When both sides carry a domain, differing domains make the hosts differ.
            Assert.False("lab1.example.org".IsHostMatch("lab1.other.org"));
            Assert.False("lab1".IsHostMatch("lab2"));
            // URIs match across case and a qualified host name, but a different port makes them
            // differ.
            Assert.True(UriHelper.IsUriMatch(new Uri("net.tcp://lab1:1325/a"), new Uri("net.tcp://LAB1.example.org:1325/A")));
            Assert.False(UriHelper.IsUriMatch(new Uri("net.tcp://lab1:1325/a"), new Uri("net.tcp://lab1:1326/a")));
        }

        [Fact]
        public void LateSubscriberGetsTheLastEventOnlyWhenAsked()
        {
            var events = new EventManager();
            events.RaiseEvent("first");
            events.RaiseEvent("last");
            var seen = new List<object>();
            // Events raised before anyone subscribed are not replayed by default.
            events.Add((sender, e) => seen.Add(sender));
            Assert.Empty(seen);

            events.RaiseMostRecentEventForNewSubscribers = true;
            // With replay enabled, a new subscriber at once gets only the most recent event; its
            // sender is the object that was raised.
            events.AddWithoutContext((sender, e) => seen.Add(sender));
            Assert.Equal(new object[] { "last" }, seen);
        }
    }

    public class SingleProcessInstanceTests
    {
        /// <summary>
        /// NoInlining keeps the instance inside a frame that has returned before the collection, so
        /// nothing in the test method keeps it alive.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void StartWithoutDispose()
        {
            try
            {
                // The instance is created and never disposed, leaving its cleanup to the
                // finalizer.
                new SingleProcessInstance(Guid.NewGuid().ToString("N"), "WakeUp");
            }
            catch (EntryPointNotFoundException)
            {
                // Without user32 (as under mono) the constructor fails after it took the mutex.
            }
        }

        [Fact]
        public void InstanceNeverDisposedIsFinalizedWithoutEndingTheProcess()
        {
            StartWithoutDispose();

            // The collection and the wait run the instance's finalizer; the test passes if the
            // process survives it.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
