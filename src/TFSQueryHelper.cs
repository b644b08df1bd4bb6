namespace Obvelio.OfficeTFSConnector.Common
{
    using System.Collections.Generic;
    using Microsoft.TeamFoundation.Client;
    using Microsoft.TeamFoundation.WorkItemTracking.Client;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Contains TFS query helper methods.
    /// </summary>
    public class TfsQueryHelper
    {
        /// <summary>
        /// Get a list of field reference names from the <paramref name="query"/>.
        /// </summary>
        /// <param name="query">StoredQuery from where we want to get values</param>
        /// <returns>List of field reference names</returns>
        public static List<string> GetFieldReferenceNamesFromQuery(StoredQuery query)
        {
            List<string> fieldReferenceNames = new List<string>();

            // this regex matches all the SELECT columns delimited with a comma. Could contain the Work Item keyword. 
            // Two possible forms: "[fieldname]" and "[WorkItem]" ("SELECT [fieldname] FROM WorkItem...";
            Regex regex = new Regex(@"SELECT (?:\s* \[ (.*?) \] ,?\s*)+ FROM", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);

            // Only the first SELECT ... FROM match is used; with no match the result is an empty
            // list.
            Match match = regex.Match(query.QueryText);

            // A repeated group keeps every capture, so each bracketed column in the select list is
            // returned, in order.
            foreach (Capture cap in match.Groups[1].Captures)
            {
                fieldReferenceNames.Add(cap.Value);
            }
            return fieldReferenceNames;
        }

        /// <summary>
        /// Get a list of FieldDefinitions (from <paramref name="itemStore"/>) for each of field names in <paramref name="fieldReferenceNames"/> list.
        /// </summary>
        /// <param name="fieldReferenceNames">A list of field reference names that we want to get.</param>
        /// <param name="itemStore">WorkItemStore from where we want to get the values</param>
        /// <returns>A list of FieldDefinitions</returns>
        public static List<FieldDefinition> FieldReferenceNamesToFieldDefinitions(List<string> fieldReferenceNames, WorkItemStore itemStore)
        {
            // Comparison is exact and case-sensitive; names without a definition are dropped, and
            // the order follows the input list.
            List<FieldDefinition> fieldDefs = new List<FieldDefinition>();
            foreach (string fieldReferenceName in fieldReferenceNames)
            {
                // Scans every definition for each name, so the cost is the number of names times
                // the number of definitions.
                foreach (FieldDefinition fieldDef in itemStore.FieldDefinitions)
                {
                    if (fieldDef.ReferenceName == fieldReferenceName)
                    {
                        fieldDefs.Add(fieldDef);
                    }
                }
            }
            return fieldDefs;
        }

        /// <summary>
        /// Get a list of field names for each of the field definitions in fieldDefs list.
        /// </summary>
        /// <param name="fieldDefs">List of field definitions of attributes that we are handling</param>
        /// <returns>A list of field names</returns>
        public static List<string> GetFieldNamesFromFieldDefinitions(List<FieldDefinition> fieldDefs)
        {
           List<string> fieldNames=new List<string>();
            foreach (FieldDefinition fieldDef in fieldDefs)
            {
                // Output order and length match fieldDefs one to one.
                fieldNames.Add(fieldDef.Name);
            }
           
            return fieldNames;
        }
    }
}
