// Stand-in for the Team Foundation work item controls: a plain form of one labelled text box per
// field, and an information bar that shows a line of text.
namespace Microsoft.TeamFoundation.WorkItemTracking.Controls
{
    using System.Drawing;
    using System.Windows.Forms;
    using Microsoft.TeamFoundation.WorkItemTracking.Client;

    /// <summary>
    /// Shows one labelled text box per field of <see cref="Item"/> and writes each edit into the field.
    /// </summary>
    public class WorkItemFormControl : TableLayoutPanel
    {
        private WorkItem _item;

        public WorkItemFormControl()
        {
            ColumnCount = 2;
            AutoScroll = true;
        }

        public WorkItem Item
        {
            get { return _item; }
            set
            {
                _item = value;
                SuspendLayout();
                Controls.Clear();
                if (_item != null)
                {
                    foreach (Field field in _item.Fields)
                    {
                        Field edited = field;
                        TextBox box = new TextBox { Name = field.ReferenceName, Text = System.Convert.ToString(field.Value), Width = 400 };
                        box.TextChanged += delegate { edited.Value = box.Text; };
                        Controls.Add(new Label { Text = field.Name, AutoSize = true });
                        Controls.Add(box);
                    }
                }
                ResumeLayout();
            }
        }
    }

    /// <summary>
    /// A bar that shows a line of text.
    /// </summary>
    public class InformationBar : Label
    {
        public enum IconType
        {
            None
        }

        public InformationBar()
        {
            BackColor = SystemColors.Info;
        }

        public IconType Icon { get; set; }
    }

    public class WorkItemInformationBar : InformationBar
    {
    }
}
