using System;

namespace Ula.Adb
{
   /// <summary>
   /// One record of a capture: its time and its payload; content is null when the record is not
   /// of the checked tag.
   /// </summary>
   public class LogRecord
   {
      public DateTime datetime = DateTime.MinValue;
      public string content;

      public LogRecord(string content)
      {
         this.content = content;
      }

      public LogRecord(DateTime datetime, string content)
      {
         this.datetime = datetime;
         this.content = content;
      }
   }
}
