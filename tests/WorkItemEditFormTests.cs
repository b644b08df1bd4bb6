using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Controls;
using Obvelio.OfficeTFSConnector.Common.Properties;
using Xunit;

namespace Obvelio.OfficeTFSConnector.Common.Tests
{
    public class WorkItemEditFormTests
    {
        const string ItemTwo = "SELECT [System.Id] FROM WorkItems WHERE [System.Id] = '2'";

        static ToolStripItem Button(Form form, string name)
        {
            return form.Controls.OfType<ToolStrip>().Single().Items[name];
        }

        static string InformationBarText(Form form)
        {
            // Find with false searches only the form's direct children, and the information bar is
            // taken from the panel's own child controls.
            return form.Controls.Find("_pnlWorkItemEditor", false)[0].Controls.OfType<WorkItemInformationBar>().Single().Text;
        }

        [Fact]
        public void EditThenSave_WritesTheWorkItemAndRaisesWorkItemSaved()
        {
            WorkItemStore store = TestData.Store();
            using (WorkItemEditForm form = new WorkItemEditForm(store.Query(ItemTwo, new Hashtable())[0]))
            {
                int saved = 0;
                form.WorkItemSaved += delegate { saved++; };
                Assert.Equal(string.Format(Resource.WorkItemEditForm_Caption, 2, "Add the export button"), form.Text);
                Assert.False(Button(form, "_btnSave").Enabled);

                form.Controls.Find("System.Title", true)[0].Text = "Add the export menu";
                Assert.True(Button(form, "_btnSave").Enabled);
                Assert.True(Button(form, "_btnCloseAndSave").Enabled);
                Button(form, "_btnSave").PerformClick();

                Assert.Equal(1, saved);
                Assert.Equal(Resource.WorkItemEditForm_WISaved, InformationBarText(form));
                // A new query rereads the store's record, so this checks what Save wrote rather
                // than the edited WorkItem object.
                Assert.Equal("Add the export menu", store.Query(ItemTwo, new Hashtable())[0].Title);
            }
        }

        [Fact]
        public void Save_WithAnEmptyRequiredField_ShowsTheFieldAndSavesNothing()
        {
            // This store is rebuilt from the data file, so the title saved by the other test is
            // not present here.
            WorkItemStore store = TestData.Store();
            using (WorkItemEditForm form = new WorkItemEditForm(store.Query(ItemTwo, new Hashtable())[0]))
            {
                int saved = 0;
                form.WorkItemSaved += delegate { saved++; };
                form.Controls.Find("System.Title", true)[0].Text = string.Empty;
                Button(form, "_btnSave").PerformClick();

                Assert.Equal(0, saved);
                // The message names the field by its display name, "Title", not by its reference
                // name.
                Assert.Equal(string.Format(Resource.WorkItemEditForm_InvalidWIFieldValue, "Title"), InformationBarText(form));
                Assert.Equal("Add the export button", store.Query(ItemTwo, new Hashtable())[0].Title);
            }
        }

        [Fact]
        public void AFormWithoutWorkItem_HasTheNoItemCaptionAndNoSave()
        {
            using (WorkItemEditForm form = new WorkItemEditForm())
            {
                Assert.Equal(Resource.WorkItemEditForm_CaptionNoWI, form.Text);
                Assert.False(Button(form, "_btnSave").Enabled);
                Assert.False(Button(form, "_btnCloseAndSave").Enabled);
            }
        }
    }
}
