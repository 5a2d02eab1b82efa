/*
 * Declares what a log-line parser provides: a format check, parsing that can read following lines,
 * and single-record parsing.
 */
using System;

namespace Ula.Adb
{
   internal interface IFormatParser
   {
      bool IsValidFormat(string record);
      ParseReturn Parse(string record, Func<string> nextLine, Parser.RecordReady readyCB, string checkStr);
      LogRecord ParseRecord(string record, string checkStr);
   }
}
