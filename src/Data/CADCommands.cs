/*
 * Carries one set of settings and named value lists for a CAD model. Two switches are stored as
 * free text and read back as booleans. Every list is a public field that starts empty. Callers
 * fill it with name and value pairs in order.
 */
using System;
using System.Collections.Generic;

namespace Jalnovik.EDS.ExcelAddIn.Core.Data
{
    public class CADCommands
    {
        public string CadType { get; set; }
        public string ModelName { get; set; }
        public string ReferenceConfiguration { get; set; }
        /// <summary>
        /// The getter reads RelevanceModelEx. Null or empty text gives false. N, NO, FALSE and 否 in
        /// any case give false, and so does exactly "0". All other text gives true: for example,
        /// "maybe" or " no" with a leading space both read as true. The setter writes "YES" or
        /// "NO", so the value reads back unchanged.
        /// </summary>
        public bool RelevanceModel
        {
            get
            {
                string commit = RelevanceModelEx;
                if (string.IsNullOrEmpty(commit)) return false;
                if (commit.ToUpper() == "N" || commit.ToUpper() == "NO" || commit.ToUpper() == "FALSE" || commit == "0" || commit.ToUpper() == "否") return false;
                return true;
            }
            set { RelevanceModelEx = value ? "YES" : "NO"; }
        }
        public string RelevanceModelEx { get; set; }
        /// <summary>
        /// Parsed from EngineeringDrawingEx by the same rules as RelevanceModel. The setter writes
        /// "YES" or "NO".
        /// </summary>
        public bool EngineeringDrawing
        {
            get
            {
                string commit = EngineeringDrawingEx;
                if (string.IsNullOrEmpty(commit)) return false;
                if (commit.ToUpper() == "N" || commit.ToUpper() == "NO" || commit.ToUpper() == "FALSE" || commit == "0" || commit.ToUpper() == "否") return false;
                return true;
            }
            set { EngineeringDrawingEx = value ? "YES" : "NO"; }
        }
        public string EngineeringDrawingEx { get; set; }
        /// <summary>
        /// Unlike the two switches above, this one has no text form behind it.
        /// </summary>
        public bool  ExpandedDrawing { get; set; }
        /// <summary>
        /// Lists of pairs rather than dictionaries, so the same key may appear twice and insertion
        /// order is kept.
        /// </summary>
        public List<KeyValuePair<string, object>> CADPropertyDataList = new List<KeyValuePair<string, object>>();
        public List<KeyValuePair<string, object>> CADDimensionsList = new List<KeyValuePair<string, object>>();
        public List<KeyValuePair<string, object>> CADChildStatusDataList = new List<KeyValuePair<string, object>>();
        public List<KeyValuePair<string, object>> CADFeatureDataList = new List<KeyValuePair<string, object>>();
        public List<KeyValuePair<string, object>> CADCompsList = new List<KeyValuePair<string, object>>();
        public List<KeyValuePair<string, object>> CADSystemParam = new List<KeyValuePair<string, object>>();
        public List<KeyValuePair<string, object>> CADLayer = new List<KeyValuePair<string, object>>();
        
        public List<KeyValuePair<string, object>> CADDrwLayer = new List<KeyValuePair<string, object>>();
        public List<KeyValuePair<string, object>> CADDrwTol = new List<KeyValuePair<string, object>>();
        public List<KeyValuePair<string, object>> CADDrwView = new List<KeyValuePair<string, object>>();
        public List<KeyValuePair<string, object>> CADDrwViewScale = new List<KeyValuePair<string, object>>();
       
        public List<KeyValuePair<string, object>> CADDwgNumericVal = new List<KeyValuePair<string, object>>();
        public List<KeyValuePair<string, object>> CADDwgStringVal = new List<KeyValuePair<string, object>>();
        public List<KeyValuePair<string, object>> CADDwgTableVal = new List<KeyValuePair<string, object>>();
    }
}
