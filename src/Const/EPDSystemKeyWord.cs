/*
 * Shared string constants for yes/no words and commas in English and Chinese forms, calculation
 * kinds, and the names of parameter data types.
 */
using System.Collections.Generic;

namespace Jalnovik.EDS.ExcelAddIn.Core.Const
{
    public class EPDSystemKeyWord
    {
        public const string KW_Yes = "Yes";
        public const string KW_No = "No";
        public const string KW_Yes_Ch = "是";
        public const string KW_No_Ch = "否";
        public const string KW_Comma = ",";
        /// <summary>
        /// The full-width comma is a different character from the ASCII comma above, so text split
        /// on one will not split on the other.
        /// </summary>
        public const string KW_Comma_Ch = "，";
        public const string KW_TRUE = "True";
        public const string KW_FALSE = "False";

    }


    public class EPDCalculationType
    {
        public const string TEST = "Test";
        public const string FORMAL = "Formal";
    }

    public class ParameterDataType
    {
        public const string DT_3DText = "3DText";
        public const string DT_Text = "Text";
        public const string DT_Number = "Number";
        public const string DT_3DNumber = "3DNumber";
        public const string DT_Boolean = "YES/NO";
        public const string DT_3DBoolean = "3DYES/NO";
        /// <summary>
        /// This differs from DT_Boolean only in letter case, so an ordinal comparison treats
        /// "Yes/No" and "YES/NO" as two types.
        /// </summary>
        public const string DT_OtherBoolean = "Yes/No";
        public const string DT_List = "List";
        public const string DT_3DList = "3DList";
    }
}
