/*
 * Exercises TfsHelper's static connection state (server, project and query) together with the
 * ServerChanged, ProjectChanged and QueryChanged events, TfsQueryHelper's column-to-field mapping,
 * and the assembly resolver. Every test that touches TfsHelper's static members runs its body
 * through TestData.InNewDomain. Connecting to a server, then a project, then setting a query GUID
 * is the order that GetWorkItemsForCurrentQuery needs. The resolver test creates a real registry
 * key and temporary folder and removes both in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.TeamFoundation.Server;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Microsoft.Win32;
using Xunit;

namespace Obvelio.OfficeTFSConnector.Common.Tests
{
    public class TfsHelperTests
    {
        [Fact]
        public void ConnectToTfsServer_ByRegisteredName_ThenUnknownName()
        {
            TestData.InNewDomain(() =>
            {
                // Counts ServerChanged raises, so the assertions can tell whether each connect
                // attempt fired the event.
                int changes = 0;
                TfsHelper.ServerChanged += delegate { changes++; };
                Assert.Equal(new[] { "TFS01" }, TfsHelper.GetRegisteredServerNames());

                // Connecting by a registered name raises ServerChanged exactly once, so changes
                // goes from 0 to 1.
                TfsHelper.ConnectToTfsServer("TFS01");
                Assert.Equal("TFS01", TfsHelper.CurrentTfsServer.Name);
                Assert.Equal(1, changes);
                // A project and query are set here only so the next connect can be shown to clear
                // them.
                TfsHelper.ConnectToTfsProject("Alpha");
                TfsHelper.CurrentQueryGuid = TestData.AlphaQuery;

                // An unknown name does not throw: the server becomes null, the remembered name
                // becomes empty, ServerChanged still fires (changes = 2), and the project and
                // query GUID are reset.
                TfsHelper.ConnectToTfsServer("Nowhere");
                Assert.Null(TfsHelper.CurrentTfsServer);
                Assert.Equal(string.Empty, TfsHelper.SelectedTfsServer);
                Assert.Equal(2, changes);
                Assert.Null(TfsHelper.CurrentProject);
                Assert.Equal(Guid.Empty, TfsHelper.CurrentQueryGuid);
            });
        }

        [Fact]
        public void ConnectToTfsServerByUri_RemembersTheServersName()
        {
            TestData.InNewDomain(() =>
            {
                // Connecting by URI looks up the registered server with that URI, so
                // SelectedTfsServer holds its name, "TFS01", and not the URI.
                TfsHelper.ConnectToTfsServerByUri("http://localhost:8080/tfs");
                Assert.Equal("TFS01", TfsHelper.SelectedTfsServer);
                Assert.Equal(new Uri("http://localhost:8080/tfs"), TfsHelper.CurrentTfsServer.Uri);
                TfsHelper.ConnectToTfsProject("Alpha");

                // A later connect by URI to a different address leaves no current project.
                TfsHelper.ConnectToTfsServerByUri("http://localhost:8080/other");
                Assert.Null(TfsHelper.CurrentProject);
            });
        }

        [Fact]
        public void GetMyProjects_ListsTheServersProjects()
        {
            TestData.InNewDomain(() =>
            {
                TfsHelper.ConnectToTfsServer("TFS01");
                // Project names come back in the order Alpha, Beta.
                Assert.Equal(new[] { "Alpha", "Beta" }, TfsHelper.GetMyProjects().Select(project => project.Name));
            });
        }

        [Fact]
        public void NotConnected_ProjectsProjectAndQueryThrowTfsException()
        {
            TestData.InNewDomain(() =>
            {
                // Without a connected server, listing projects, opening a project and running a
                // query all throw TfsException.
                Assert.Throws<TfsException>(() => TfsHelper.GetMyProjects());
                Assert.Throws<TfsException>(() => TfsHelper.ConnectToTfsProject("Alpha"));
                Assert.Throws<TfsException>(() => TfsHelper.GetWorkItemsForCurrentQuery());
            });
        }

        [Fact]
        public void ConnectToTfsProject_OpensTheProject_AndRefusesAnUnknownOne()
        {
            TestData.InNewDomain(() =>
            {
                TfsHelper.ConnectToTfsServer("TFS01");
                // Connecting to a server selects no project.
                Assert.Null(TfsHelper.CurrentProject);
                int changes = 0;
                TfsHelper.ProjectChanged += delegate { changes++; };

                // Opening a known project sets both CurrentProject and the remembered
                // SelectedTfsProject and raises ProjectChanged once.
                TfsHelper.ConnectToTfsProject("Beta");
                Assert.Equal("Beta", TfsHelper.CurrentProject.Name);
                Assert.Equal("Beta", TfsHelper.SelectedTfsProject);
                Assert.Equal(1, changes);

                // An unknown project throws and also clears the previous selection, so both the
                // current and the remembered project are empty afterwards.
                Assert.Throws<TfsException>(() => TfsHelper.ConnectToTfsProject("Gamma"));
                Assert.Null(TfsHelper.CurrentProject);
                Assert.Equal(string.Empty, TfsHelper.SelectedTfsProject);
            });
        }

        [Fact]
        public void GetWorkItemsForCurrentQuery_RunsTheStoredQueryOnTheCurrentProject()
        {
            TestData.InNewDomain(() =>
            {
                TfsHelper.ConnectToTfsServer("TFS01");
                TfsHelper.ConnectToTfsProject("Alpha");
                int changes = 0;
                TfsHelper.QueryChanged += delegate { changes++; };
                // Assigning CurrentQueryGuid raises QueryChanged once.
                TfsHelper.CurrentQueryGuid = TestData.AlphaQuery;
                Assert.Equal(1, changes);
                // The Alpha query yields work items 1 and 2. After switching to Beta and its
                // query, only item 3 is returned.
                Assert.Equal(new[] { 1, 2 }, TfsHelper.GetWorkItemsForCurrentQuery().Select(item => item.Id));

                TfsHelper.ConnectToTfsProject("Beta");
                TfsHelper.CurrentQueryGuid = TestData.BetaQuery;
                Assert.Equal(new[] { 3 }, TfsHelper.GetWorkItemsForCurrentQuery().Select(item => item.Id));
            });
        }

        [Fact]
        public void GetWorkItemsForCurrentQuery_WithoutProjectOrQuery_ThrowsTfsException()
        {
            TestData.InNewDomain(() =>
            {
                TfsHelper.ConnectToTfsServer("TFS01");
                // With a query set but no project, the project check is what fails.
                TfsHelper.CurrentQueryGuid = TestData.AlphaQuery;
                Assert.Equal("Project not selected.", Assert.Throws<TfsException>(() => TfsHelper.GetWorkItemsForCurrentQuery()).Message);

                TfsHelper.ConnectToTfsProject("Alpha");
                // With a project but an empty GUID, the message changes to the query check.
                TfsHelper.CurrentQueryGuid = Guid.Empty;
                Assert.Equal("No query selected.", Assert.Throws<TfsException>(() => TfsHelper.GetWorkItemsForCurrentQuery()).Message);
            });
        }

        [Fact]
        public void Initialize_RestoresTheRememberedServerProjectAndQueryOnFirstRead()
        {
            TestData.InNewDomain(() =>
            {
                // Setting the Selected values only stores them. The first read of CurrentProject
                // below restores the server, the project and the query from these values.
                TfsHelper.SelectedTfsServer = "TFS01";
                TfsHelper.SelectedTfsProject = "Beta";
                TfsHelper.SelectedQueryGuid = TestData.BetaQuery;

                Assert.Equal("Beta", TfsHelper.CurrentProject.Name);
                Assert.Equal("TFS01", TfsHelper.CurrentTfsServer.Name);
                Assert.Equal(TestData.BetaQuery, TfsHelper.CurrentQueryGuid);
                Assert.Equal(new[] { 3 }, TfsHelper.GetWorkItemsForCurrentQuery().Select(item => item.Id));
            });
        }

        [Fact]
        public void Initialize_WithAnUnknownRememberedServer_ForgetsServerAndProject()
        {
            TestData.InNewDomain(() =>
            {
                // An unknown remembered server makes the first read return null and wipes both
                // remembered strings, including the valid-looking project name.
                TfsHelper.SelectedTfsServer = "Nowhere";
                TfsHelper.SelectedTfsProject = "Beta";

                Assert.Null(TfsHelper.CurrentProject);
                Assert.Null(TfsHelper.CurrentTfsServer);
                Assert.Equal(string.Empty, TfsHelper.SelectedTfsServer);
                Assert.Equal(string.Empty, TfsHelper.SelectedTfsProject);
            });
        }

        [Fact]
        public void TfsQueryHelper_TurnsAStoredQuerysColumnsIntoDefinitionsAndNames()
        {
            // Works on TestData.Store directly, with no TfsHelper state involved.
            WorkItemStore store = TestData.Store();
            StoredQuery query = store.Projects["Beta"].StoredQueries[TestData.BetaQuery];

            var referenceNames = TfsQueryHelper.GetFieldReferenceNamesFromQuery(query);
            // The reference names follow the stored query's column order, and the returned
            // collection accepts Add.
            Assert.Equal(new[] { "System.Id", "System.WorkItemType", "System.Title", "System.AssignedTo" }, referenceNames);
            referenceNames.Add("System.NoSuchField");
            // The appended unknown name yields no fifth definition, so only the four display names
            // come back, in column order.
            var definitions = TfsQueryHelper.FieldReferenceNamesToFieldDefinitions(referenceNames, store);
            Assert.Equal(new[] { "ID", "Work Item Type", "Title", "Assigned To" }, TfsQueryHelper.GetFieldNamesFromFieldDefinitions(definitions));
        }

        [Fact]
        public void AssemblyResolver_LoadsFromVisualStudiosPrivateAssemblies()
        {
            // Builds a temporary install folder with a PrivateAssemblies subfolder and copies the
            // assembly that contains ProjectInfo into it under a different file name.
            string installDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string privateAssemblies = Directory.CreateDirectory(Path.Combine(installDir, "PrivateAssemblies")).FullName;
            File.Copy(typeof(ProjectInfo).Assembly.Location, Path.Combine(privateAssemblies, "TeamFoundationStandIn.dll"));
            // The resolver reads InstallDir from this LocalMachine key to find the folder.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\VisualStudio\9.0"))
                key.SetValue("InstallDir", installDir);
            try
            {
                // A request whose simple name matches a DLL file in PrivateAssemblies is loaded
                // from that exact path.
                var resolved = TfsHelper.AssemblyResolver(null, new ResolveEventArgs("TeamFoundationStandIn, Version=0.0.0.0, Culture=neutral, PublicKeyToken=null"));
                Assert.Equal(Path.Combine(privateAssemblies, "TeamFoundationStandIn.dll"), resolved.Location);
                // A name with no matching file gives null rather than an exception.
                Assert.Null(TfsHelper.AssemblyResolver(null, new ResolveEventArgs("Missing, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")));
            }
            finally
            {
                // The key and folder are removed even when an assertion fails.
                Registry.LocalMachine.DeleteSubKeyTree(@"Software\Microsoft\VisualStudio\9.0");
                Directory.Delete(installDir, true);
            }
        }
    }
}
