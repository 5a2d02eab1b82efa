/*
 * xUnit tests of the adb Parser, on lines built by Rec and read through a queue whose function
 * returns null once drained. Read collects every record the parser hands out but accepts as
 * messages only those with content. The tests can then tell which lines were passed over, which
 * became records of another tag and which were skipped as trace.
 */
using System;
using System.Collections.Generic;
using Ula.Adb;
using Xunit;

namespace Ula.Tests
{
    public class AdbTests
    {
        internal static string Rec(string time, string payload, string tag = "Unity")
        {
            // The tag is padded to 8 characters, so "Unity" is padded while "UnityProfiler" runs
            // past the pad.
            return string.Format("12-14 {0} I/{1,-8}( 2345): {2}", time, tag, payload);
        }

        internal static Func<string> Lines(params string[] lines)
        {
            var queue = new Queue<string>(lines);
            return () => queue.Count > 0 ? queue.Dequeue() : null;
        }

        // Takes every record of the tag as a message, so that its trace is skipped.
        private static List<LogRecord> Read(string tag, params string[] lines)
        {
            var records = new List<LogRecord>();
            new Parser(tag).Parse(Lines(lines), record => { records.Add(record); return record.content != null; });
            return records;
        }

        [Fact]
        public void ReadsPayloadAndTimeOfShortAndLongTags()
        {
            var records = Read("Unity", Rec("10:00:01.250", "hello"));
            Assert.Equal("hello", records[0].content);
            // The line carries no year, so the test expects the current one.
            Assert.Equal(new DateTime(DateTime.Now.Year, 12, 14, 10, 0, 1, 250), records[0].datetime);

            Assert.Equal("profiled", Read("UnityProfiler", Rec("10:00:01.250", "profiled", "UnityProfiler"))[0].content);
        }

        [Fact]
        public void RecordOfAnotherTagHasNoContentAndUnacceptedLinesArePassedOver()
        {
            // The banner and the empty line make no record; the dalvikvm line makes one with null
            // content.
            var records = Read("Unity", "--------- beginning of main", "", Rec("10:00:00.000", "freed", "dalvikvm"), Rec("10:00:00.000", "mine"));
            Assert.Equal(2, records.Count);
            Assert.Null(records[0].content);
            Assert.Equal("mine", records[1].content);
        }

        [Fact]
        public void SkipsTraceUpToChangeOfTimeOrEmptyPayload()
        {
            // The trace after "first" ends when the time changes, and the trace after "second"
            // ends at the empty payload. That empty-payload line makes no record itself.
            var records = Read("Unity",
                Rec("10:00:00.000", "first"), Rec("10:00:00.000", "trace"), Rec("10:00:00.000", "trace"),
                Rec("10:00:00.500", "second"), Rec("10:00:00.500", "trace"), Rec("10:00:00.500", ""),
                Rec("10:00:00.500", "third"));
            Assert.Equal(new[] { "first", "second", "third" }, records.ConvertAll(r => r.content));
        }

        [Fact]
        public void TraceEndsPastThePayloadLengthLimit()
        {
            var message = Rec("10:00:00.000", new string('m', 4000));
            var trace = Rec("10:00:00.000", new string('t', 90));
            var next = Rec("10:00:00.000", "next");

            // After a short message, both the 90-character line and "next" are skipped as its
            // trace, so only one record comes out.
            Assert.Single(Read("Unity", Rec("10:00:00.000", "short"), trace, next));
            // 4000 plus 90 characters passes the 4076 limit, so the trace ends and "next" becomes
            // the second record.
            var records = Read("Unity", message, trace, next);
            Assert.Equal("next", records[1].content);
        }
    }
}
