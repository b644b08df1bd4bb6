using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.TeamFoundation.WorkItemTracking.Controls;
using Microsoft.TeamFoundation.WorkItemTracking.Client;
using Microsoft.TeamFoundation.Client;
using System.Globalization;
using Obvelio.OfficeTFSConnector.Common.Properties;

namespace Obvelio.OfficeTFSConnector.Common
{
    public partial class WorkItemEditForm
    {
        #region Fields

        private WorkItem _workItem;

        private IContainer components = null;
        private ToolStrip _tsMain;
        private ToolStripButton _btnClose;
        private ToolStripButton _btnCloseAndSave;
        private ToolStripButton _btnSave;
        private WorkItemFormControl _workItemControl;
        private WorkItemInformationBar _informationBar;
        private Panel _pnlWorkItemEditor;

        #endregion

        #region Events

        public event EventHandler WorkItemChanged;

        public event EventHandler WorkItemSaved;

        #endregion

        #region Constructors

        public WorkItemEditForm(WorkItem workItem)
        {
            //Creating

            InitializeComponent();

            _informationBar = new WorkItemInformationBar();
            _informationBar.Dock = DockStyle.Top;
            _informationBar.Size = _informationBar.PreferredSize;
            _informationBar.Hide();

            _workItemControl = new WorkItemFormControl();
            _workItemControl.Dock = DockStyle.Fill;
            _workItemControl.Size = new System.Drawing.Size(500, 400);

            _pnlWorkItemEditor.Controls.Add(_workItemControl);
            _pnlWorkItemEditor.Controls.Add(_informationBar);

            //Inicialize

            // The setter returns at once for null, so the form without a work item is set up here.
            SetFormInfo();
            WorkItem = workItem;
        }

        public WorkItemEditForm()
            : this(null)
        {
        }

        #endregion

        #region Public Properties

        public WorkItem WorkItem
        {
            get { return _workItem; }
            set
            {
                if (_workItem == value)
                    return;

                if (_workItem != null)
                    _workItem.FieldChanged -= new WorkItemFieldChangeEventHandler(_workItem_FieldChanged);

                _workItem = value;

                if (_workItem != null)
                    _workItem.FieldChanged += new WorkItemFieldChangeEventHandler(_workItem_FieldChanged);

                _workItemControl.Item = _workItem;
                SetFormInfo();
                OnWorkItemChanged();
            }
        }

        #endregion

        #region Public Methods

        public void AddToolStripItem(ToolStripItem item)
        {
            _tsMain.Items.Add(item);
        }

        #endregion

        #region Disposing

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Private/Protected Methods

        private void OnWorkItemChanged()
        {
            if (WorkItemChanged != null)
                WorkItemChanged(this, EventArgs.Empty);
        }

        private void _workItem_FieldChanged(object sender, WorkItemEventArgs e)
        {
            SetFormInfo();
        }

        private void _btnCloseAndSave_Click(object sender, EventArgs e)
        {
            if (!Save()) return;
            Close();
        }

        private void _btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void _btnSave_Click(object sender, EventArgs e)
        {
            Save();
        }

        private void SetFormInfo()
        {
            //Change WorkItem info
            if (_workItem == null)
                Text = Resource.WorkItemEditForm_CaptionNoWI;
            else
                Text = string.Format(Resource.WorkItemEditForm_Caption, _workItem.Id.ToString(CultureInfo.InvariantCulture), _workItem.Title);

            //Disable/enable toolstrip buttons     
            if (_workItem == null || !_workItem.IsDirty)
            {
                _btnCloseAndSave.Enabled = false;
                _btnSave.Enabled = false;
            }
            else
            {
                _btnCloseAndSave.Enabled = true;
                _btnSave.Enabled = true;
            }
        }

        private void SetInformationBar(string text)
        {
            SetInformationBar(InformationBar.IconType.None, text);
        }

        private void SetInformationBar(InformationBar.IconType icon, string text)
        {
            if (text != null)
                text = text.Trim();

            _informationBar.Text = text;
            _informationBar.Icon = InformationBar.IconType.None;

            Application.DoEvents();

            if (string.IsNullOrEmpty(_informationBar.Text))
            {
                _informationBar.Hide();
            }
            else
            {
                _informationBar.Show();
            }
        }

        private bool Save()
        {
            foreach (Field field in _workItem.Fields)
            {
                if (!field.IsValid)
                {
                    SetInformationBar(string.Format(Resource.WorkItemEditForm_InvalidWIFieldValue, field.Name));

                    return false;
                }
            }

            Cursor.Current = Cursors.WaitCursor;

            try
            {
                _workItem.Save();
                SetInformationBar(Resource.WorkItemEditForm_WISaved);

                if (WorkItemSaved != null)
                    WorkItemSaved(this, EventArgs.Empty);

                return true;
            }
            catch (Exception ex)
            {
                SetInformationBar(string.Format(Resource.WorkItemEditForm_WISaveFailed, ex.Message));

                return false;
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void WorkItemEditForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_workItem != null && _workItem.IsDirty)
            {
                if (MessageBox.Show(Resource.WorkItemEditForm_QCancelWIEdit, Resource.WorkItemEditForm_Question, MessageBoxButtons.YesNoCancel) != DialogResult.Yes)
                {
                    e.Cancel = true;

                    return;
                }
            }
        }

        private void WorkItemEditForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (_workItemControl != null)
                _workItemControl.Dispose();
        }
        
        #endregion
    }
}
