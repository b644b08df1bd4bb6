namespace Obvelio.OfficeTFSConnector.Common.Example
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Forms;
    using Microsoft.TeamFoundation.Server;
    using Microsoft.TeamFoundation.WorkItemTracking.Client;

    /// <summary>
    /// Does the add-in's part: restores the remembered server, project and query, runs the query
    /// behind the wait dialog, prints its columns, writes the first work item's HTML report and
    /// opens the work item in the edit form.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Arguments: server name, project name, stored query guid, HTML report file.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            AppDomain.CurrentDomain.AssemblyResolve += TfsHelper.AssemblyResolver;

            // As the add-in restores them from its settings; the first property read connects.
            TfsHelper.SelectedTfsServer = args[0];
            TfsHelper.SelectedTfsProject = args[1];
            TfsHelper.SelectedQueryGuid = new Guid(args[2]);

            Console.WriteLine("Registered servers: " + string.Join(", ", TfsHelper.GetRegisteredServerNames()));
            foreach (ProjectInfo project in TfsHelper.GetMyProjects())
                Console.WriteLine("Project: " + project.Name);

            WorkItemCollection workItems = null;
            MethodWithUIFeedback.ExecuteMethod("Running the query...", true,
                delegate { workItems = TfsHelper.GetWorkItemsForCurrentQuery(); });

            StoredQuery query = TfsHelper.CurrentProject.StoredQueries[TfsHelper.CurrentQueryGuid];
            List<FieldDefinition> columns = TfsQueryHelper.FieldReferenceNamesToFieldDefinitions(
                TfsQueryHelper.GetFieldReferenceNamesFromQuery(query), TfsHelper.CurrentWorkItemStore);
            Console.WriteLine(string.Join("\t", TfsQueryHelper.GetFieldNamesFromFieldDefinitions(columns)));
            foreach (WorkItem workItem in workItems)
            {
                List<string> values = new List<string>();
                foreach (FieldDefinition column in columns)
                    values.Add(Convert.ToString(workItem.Fields[column.ReferenceName].Value));
                Console.WriteLine(string.Join("\t", values));
            }

            WorkItem first = workItems[0];
            Dictionary<string, WIInfo> fields = new Dictionary<string, WIInfo>();
            foreach (Field field in first.Fields)
                fields[field.ReferenceName] = new WIInfo(field.Name, "String", field.Value);
            File.WriteAllText(args[3], WorkItemHtmlGenerator.GenerateHtml(fields, new List<WIHistoryItem>(),
                new List<WILink>(), new List<WIExternalLink>(), new List<WIAttachment>()));
            Console.WriteLine("Report written to " + args[3]);

            Application.Run(new WorkItemEditForm(first));
        }
    }
}
