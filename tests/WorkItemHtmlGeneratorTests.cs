/*
 * Builds a full work-item field dictionary, renders it with WorkItemHtmlGenerator.GenerateHtml,
 * and checks that field values, history entries, links, external links and attachments all appear
 * in the HTML.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Obvelio.OfficeTFSConnector.Common.Tests
{
    public class WorkItemHtmlGeneratorTests
    {
        [Fact]
        public void GenerateHtml_ShowsFieldsHistoryLinksAndAttachments()
        {
            Dictionary<string, WIInfo> fields = new Dictionary<string, WIInfo>();
            // Seven System fields get the value "<name> value", so each can be found in the
            // output.
            foreach (string name in new[] { "AssignedTo", "State", "Reason", "ChangedBy", "ChangedDate", "CreatedBy", "CreatedDate" })
                fields.Add("System." + name, new WIInfo(name, "String", name + " value"));
            fields.Add("System.Id", new WIInfo("ID", "Integer", 7));
            fields.Add("System.WorkItemType", new WIInfo("Work Item Type", "String", "Bug"));
            fields.Add("System.Title", new WIInfo("Title", "String", "Report fails"));
            fields.Add("System.Description", new WIInfo("Description", "PlainText", "Line one\nLine two"));
            fields.Add("System.History", new WIInfo("History", "History", "Hidden history"));

            string html = WorkItemHtmlGenerator.GenerateHtml(fields,
                new List<WIHistoryItem> { new WIHistoryItem("Ann Lee", "2026-11-03", "Looked at it"), new WIHistoryItem("Bob Stone", "2026-11-04", "Fixed it") },
                new List<WILink> { new WILink(WILinkType.relatedLink, "Title", "Parent item"), new WILink(WILinkType.hyperlink, "Location", "http://docs.example/page") },
                new List<WIExternalLink> { new WIExternalLink("Fixed in Changeset", "vstfs:///VersionControl/Changeset/21065", "Checked in") },
                new List<WIAttachment> { new WIAttachment("17", "log.txt", "2500", "Server log") });

            // The newline in the description must render as <br/>. The changeset URI's last
            // segment must appear as "Changeset 21065". A 2500-byte attachment must appear as 2 KB
            // between tags.
            foreach (string shown in new[] { "Bug", "7", "Report fails", "AssignedTo value", "CreatedDate value", "Line one<br/>Line two",
                "Ann Lee", "Looked at it", "Bob Stone", "Fixed it", "Parent item", "http://docs.example/page",
                "Fixed in Changeset", "Changeset 21065", "log.txt", ">2 KB<", "Server log" })
                Assert.Contains(shown, html);
            // The History field's own value is never rendered. Only the separate history list
            // appears.
            Assert.DoesNotContain("Hidden history", html);

            // With System.Reason missing, generation throws InvalidOperationException even when
            // every list is empty.
            fields.Remove("System.Reason");
            Assert.Throws<InvalidOperationException>(() => WorkItemHtmlGenerator.GenerateHtml(fields, new List<WIHistoryItem>(),
                new List<WILink>(), new List<WIExternalLink>(), new List<WIAttachment>()));
        }
    }
}
