using System;
using System.Linq;

namespace Ula.Adb
{
   /// <summary>
   /// What Parse hands back: the record that was read ahead while skipping a trace, or null.
   /// </summary>
   internal struct ParseReturn
   {
      public string readAhead;
   }

   internal class Parser
   {
      /// <summary>
      /// Returns true when the record was taken as a log message, so that its trace is skipped.
      /// </summary>
      public delegate bool RecordReady(LogRecord record);

      private readonly IFormatParser[] formats = { new TimeFormatParser() };
      private readonly string checkStr;

      public Parser(string checkStr)
      {
         this.checkStr = checkStr;
      }

      /// <summary>
      /// Reads a whole capture; nextLine returns null at the end. Lines that no format accepts
      /// are passed over.
      /// </summary>
      public void Parse(Func<string> nextLine, RecordReady readyCB)
      {
         var line = nextLine();
         while (line != null)
         {
            var format = formats.FirstOrDefault(f => f.IsValidFormat(line));
            string readAhead = null;
            if (format != null)
               readAhead = format.Parse(line, nextLine, readyCB, checkStr).readAhead;
            line = readAhead ?? nextLine();
         }
      }
   }
}
