/*
 * Parses log lines that begin with an 18-character "MM-dd HH:mm:ss.fff" timestamp, and takes a
 * line's payload only when checkStr matches the text after column 20. SkipTrace reads following
 * lines through NextParsed and stops at the first line whose timestamp differs from the line
 * before it.
 */
using System;
using System.Globalization;

namespace Ula.Adb
{
   internal class TimeFormatParser : EmptySeparatedFormatParser
   {
      private static readonly CultureInfo ci = CultureInfo.InvariantCulture;
      private const string dtFormat = "MM-dd HH:mm:ss.fff";

      struct Record
      {
         public string source;
         public string datetime;
         public string payload;
      }

      protected override int MarkPos()
      {
         return 20;
      }

      protected override int PayloadPos(string checkStr)
      { 
         // Example: a 12-character checkStr puts the payload at 42; any checkStr shorter than 9
         // uses 38.
         return (checkStr.Length >= 9) ? checkStr.Length + 30 : 38;
      }

      protected override string SkipTrace(Func<string> nextLine, string checkStr, int length)
      {
         var prev = NextParsed(nextLine, checkStr);
         // Adds each payload's length to length and stops on a null or empty payload, or once
         // IsPayloadLengthExceeded reports the total too long.
         while (prev.payload != null && prev.payload.Length > 0 && !IsPayloadLengthExceeded(length += prev.payload.Length))
         {
            var date = prev.datetime;
            prev = NextParsed(nextLine, checkStr);
            if (date != prev.datetime)
               return prev.source;
         }
         return null;
      }

      private Record NextParsed(Func<string> nextLine, string checkStr)
      {
         var next = NextRecord(nextLine);
         // An empty Record has a null payload, which ends the loop in SkipTrace.
         if (next == null) return new Record();
         var res = ParseRecord(next, checkStr);
         if (res.content == null) return new Record();
         return new Record { source = next, payload = res.content, datetime = next.Substring(0, 18) };
      }
      
      public override LogRecord ParseRecord(string record, string checkStr)
      {
         int start = PayloadPos(checkStr);
         // Compares checkStr with the record text starting at column 21.
         if (record.Length < start || string.Compare(record, MarkPos()+1, checkStr, 0, checkStr.Length) != 0)
            return new LogRecord(null);
         DateTime dt = new DateTime();
         // If the timestamp does not parse, dt keeps the default DateTime and the line is still
         // returned.
         DateTime.TryParseExact(record.Substring(0, 18), dtFormat, ci, DateTimeStyles.None, out dt);
         return new LogRecord(dt, record.Substring(start));
      }
   }
}
