using System;

namespace Ula.Adb
{
   /// <summary>
   /// Base of the formats with one record a line and empty lines allowed between records (adb on
   /// Windows ends each line with "\r\r\n", which reads as an empty line after every record).
   /// </summary>
   internal abstract class EmptySeparatedFormatParser : IFormatParser
   {
      /// <summary>
      /// The largest payload of one Android log entry; a trace is part of its message's entry.
      /// </summary>
      private const int maxPayloadLength = 4076;

      protected abstract int MarkPos();
      protected abstract int PayloadPos(string checkStr);
      protected abstract string SkipTrace(Func<string> nextLine, string checkStr, int length);
      public abstract LogRecord ParseRecord(string record, string checkStr);

      /// <summary>
      /// The next non-empty line, or null at the end.
      /// </summary>
      protected string NextRecord(Func<string> nextLine)
      {
         string line;
         do
            line = nextLine();
         while (line != null && line.Length == 0);
         return line;
      }

      public bool IsValidFormat(string record)
      {
         return record.Length > MarkPos() && record[MarkPos()] == '/';
      }

      public ParseReturn Parse(string record, Func<string> nextLine, Parser.RecordReady readyCB, string checkStr)
      {
         var parsed = ParseRecord(record, checkStr);
         if (!readyCB(parsed))
            return new ParseReturn();
         return new ParseReturn { readAhead = SkipTrace(nextLine, checkStr, parsed.content.Length) };
      }

      protected bool IsPayloadLengthExceeded(int length)
      {
         return length > maxPayloadLength;
      }
   }
}
