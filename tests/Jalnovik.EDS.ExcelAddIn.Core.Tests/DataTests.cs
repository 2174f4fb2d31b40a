/*
 * Checks two data classes. The first is the CAD command switches, where each text property ending
 * in Ex and its boolean property read and write the same value. The second is RestException, whose
 * text rendering lists the server's error and its error list.
 */
using System.Collections.Generic;
using Jalnovik.EDS.ExcelAddIn.Core.Data;
using Xunit;

namespace Jalnovik.EDS.ExcelAddIn.Core.Tests
{
    public class DataTests
    {
        [Fact]
        public void CadSwitchesReadYesNoText()
        {
            var commands = new CADCommands();
            // Every one of these reads as false, including lower case "no", the Chinese no, empty
            // and null.
            foreach (var no in new[] { "N", "no", "False", "0", "否", "", null })
            {
                commands.RelevanceModelEx = no;
                Assert.False(commands.RelevanceModel, no);
            }
            // A leading space (" no") or "00" turns the value true, so spellings are matched
            // exactly, with no trimming or number parsing. Unrecognised text such as "maybe" also
            // counts as true.
            foreach (var yes in new[] { "YES", "maybe", " no", "00" })
            {
                commands.RelevanceModelEx = yes;
                Assert.True(commands.RelevanceModel, yes);
            }
            commands.EngineeringDrawingEx = "FALSE";
            Assert.False(commands.EngineeringDrawing);
            commands.EngineeringDrawingEx = "1";
            Assert.True(commands.EngineeringDrawing);

            // Setting the booleans writes the text back in upper case, as "YES" or "NO".
            commands.RelevanceModel = true;
            commands.EngineeringDrawing = false;
            Assert.Equal("YES", commands.RelevanceModelEx);
            Assert.Equal("NO", commands.EngineeringDrawingEx);
        }

        [Fact]
        public void RestExceptionFormatsTheServersError()
        {
            var error = new RestException { Exception = "Invalid", SystemStatus = 3 };
            // Replace turns the expected line breaks into the platform's. With no errors the text
            // ends right after "ErrorList:".
            Assert.Equal("引发了类型为:Invalid的异常!\r\nSystemStatus:3\r\nErrorList:".Replace("\r\n", System.Environment.NewLine), error.ToString());

            error.ErrorList = new List<RestError>
            {
                new RestError { ErrorCode = "E1", ErrorMessage = "bad", ErrorType = 2, PropertyName = "p", Parameters = new[] { "a", "b" } },
                new RestError { ErrorCode = "E2" }
            };
            // Each error renders as semicolon-separated key=value pairs with its Parameters joined
            // by commas. Fields that were never set, such as E2's type and parameters, render
            // empty, and the list ends with a line break.
            Assert.EndsWith("ErrorList:ErrorCode=E1;ErrorMessage=bad;ErrorType=2;PropertyName=p;Parameters=a,b,"
                + "ErrorCode=E2;ErrorMessage=;ErrorType=;PropertyName=;Parameters=" + System.Environment.NewLine, error.ToString());
        }
    }
}
