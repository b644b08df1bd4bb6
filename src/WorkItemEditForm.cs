/*
 * Builds the toolbar with Close, Close and Save, and Save buttons, plus the editor panel, and
 * wires the click and closing handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Microsoft.TeamFoundation.WorkItemTracking.Controls;

namespace Obvelio.OfficeTFSConnector.Common
{
    public partial class WorkItemEditForm : Form
    {
        /// <summary>
        /// The filled panel is added before the toolbar so the toolbar docks at the top and the
        /// panel fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WorkItemEditForm));
            this._tsMain = new System.Windows.Forms.ToolStrip();
            this._btnClose = new System.Windows.Forms.ToolStripButton();
            this._btnCloseAndSave = new System.Windows.Forms.ToolStripButton();
            this._btnSave = new System.Windows.Forms.ToolStripButton();
            this._pnlWorkItemEditor = new System.Windows.Forms.Panel();
            this._tsMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tsMain
            // 
            this._tsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._btnClose,
            this._btnCloseAndSave,
            this._btnSave});
            this._tsMain.Location = new System.Drawing.Point(0, 0);
            this._tsMain.Name = "_tsMain";
            this._tsMain.Size = new System.Drawing.Size(842, 25);
            this._tsMain.TabIndex = 0;
            this._tsMain.Text = "toolStrip1";    
            this._btnClose.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._btnClose.Image = ((System.Drawing.Image)(resources.GetObject("_btnClose.Image")));
            this._btnClose.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._btnClose.Name = "_btnClose";
            this._btnClose.Size = new System.Drawing.Size(40, 22);
            this._btnClose.Text = "&Close";
            this._btnClose.Click += new System.EventHandler(this._btnClose_Click);
            // 
            // _btnCloseAndSave
            // 
            this._btnCloseAndSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._btnCloseAndSave.Image = ((System.Drawing.Image)(resources.GetObject("_btnCloseAndSave.Image")));
            this._btnCloseAndSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._btnCloseAndSave.Name = "_btnCloseAndSave";
            this._btnCloseAndSave.Size = new System.Drawing.Size(90, 22);
            this._btnCloseAndSave.Text = "Close and Save";
            this._btnCloseAndSave.Click += new System.EventHandler(this._btnCloseAndSave_Click);
            // 
            // _btnSave
            // 
            this._btnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._btnSave.Image = ((System.Drawing.Image)(resources.GetObject("_btnSave.Image")));
            this._btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._btnSave.Name = "_btnSave";
            this._btnSave.Size = new System.Drawing.Size(35, 22);
            this._btnSave.Text = "&Save";
            this._btnSave.Click += new System.EventHandler(this._btnSave_Click);
            //
            // _pnlWorkItemEditor
            //
            this._pnlWorkItemEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this._pnlWorkItemEditor.Location = new System.Drawing.Point(0, 25);
            this._pnlWorkItemEditor.Name = "_pnlWorkItemEditor";
            this._pnlWorkItemEditor.Size = new System.Drawing.Size(842, 598);
            this._pnlWorkItemEditor.TabIndex = 1;
            //
            // WorkItemEditForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(842, 623);
            this.Controls.Add(this._pnlWorkItemEditor);
            this.Controls.Add(this._tsMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(650, 400);
            this.Name = "WorkItemEditForm";
            this.Text = "WorkItemEditForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.WorkItemEditForm_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WorkItemEditForm_FormClosing);
            this._tsMain.ResumeLayout(false);
            this._tsMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
