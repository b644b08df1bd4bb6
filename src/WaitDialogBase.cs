namespace Obvelio.OfficeTFSConnector.Common
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// The dialog shown while a method runs: a status label, a marquee progress bar and a Cancel button.
    /// </summary>
    internal class WaitDialogBase : Form
    {
        #region Fields

        private Label _lblStatus;
        private ProgressBar _pbProgress;
        private Button _btnCancel;
        private bool _cancelRequested;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WaitDialogBase"/> class.
        /// </summary>
        public WaitDialogBase()
        {
            InitializeComponent();
        }

        #endregion

        #region Public properties and methods

        /// <summary>
        /// Gets or sets the status text; the dialog shows a new value at once.
        /// </summary>
        public string Caption
        {
            get { return _lblStatus.Text; }
            set
            {
                _lblStatus.Text = value;
                _lblStatus.Refresh();
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the user can click Cancel.
        /// </summary>
        public bool Cancelable
        {
            get { return _btnCancel.Enabled; }
            set { _btnCancel.Enabled = value; }
        }

        /// <summary>
        /// Gets a value that indicates whether the user clicked Cancel.
        /// </summary>
        public bool CancelRequested
        {
            get { return _cancelRequested; }
        }

        /// <summary>
        /// Lets the dialog repaint and take a Cancel click while the method runs.
        /// </summary>
        public void RefreshUI()
        {
            Application.DoEvents();
        }

        #endregion

        #region Private methods

        private void _btnCancel_Click(object sender, EventArgs e)
        {
            _cancelRequested = true;
        }

        private void InitializeComponent()
        {
            this._lblStatus = new System.Windows.Forms.Label();
            this._pbProgress = new System.Windows.Forms.ProgressBar();
            this._btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            //
            // _lblStatus
            //
            this._lblStatus.AutoEllipsis = true;
            this._lblStatus.Location = new System.Drawing.Point(12, 12);
            this._lblStatus.Name = "_lblStatus";
            this._lblStatus.Size = new System.Drawing.Size(360, 20);
            this._lblStatus.TabIndex = 0;
            //
            // _pbProgress
            //
            this._pbProgress.Location = new System.Drawing.Point(12, 38);
            this._pbProgress.Name = "_pbProgress";
            this._pbProgress.Size = new System.Drawing.Size(360, 20);
            this._pbProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this._pbProgress.TabIndex = 1;
            //
            // _btnCancel
            //
            this._btnCancel.Location = new System.Drawing.Point(297, 68);
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.Size = new System.Drawing.Size(75, 23);
            this._btnCancel.TabIndex = 2;
            this._btnCancel.Text = "Cancel";
            this._btnCancel.Click += new System.EventHandler(this._btnCancel_Click);
            //
            // WaitDialogBase
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(384, 101);
            this.ControlBox = false;
            this.Controls.Add(this._lblStatus);
            this.Controls.Add(this._pbProgress);
            this.Controls.Add(this._btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "WaitDialogBase";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }

        #endregion
    }
}
