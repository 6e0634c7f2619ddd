using Microsoft.WindowsAPICodePack.Taskbar;
using System.Windows.Forms;
namespace Dropbox
{
    public class ProgressBar : Form
    {
        System.ComponentModel.IContainer components;

        Button _cancel;
        System.Windows.Forms.ProgressBar _progressBar;
        Label _titleLabel;

        public ProgressBar()
        {
            InitializeComponent();

            CancelButton = _cancel;
        }

        public Button Cancel
        {
            get { return _cancel; }
        }

        void ProgressBar_Shown(object sender, System.EventArgs e)
        {
            if (TaskbarManager.IsPlatformSupported)
            {
                try
                {
                    TaskbarManager.Instance.SetProgressState(TaskbarProgressBarState.Normal);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                }
            }
        }

        public void ReportProgress(int progress)
        {
            _progressBar.Value = progress;
            if (TaskbarManager.IsPlatformSupported)
            {
                try
                {
                    TaskbarManager.Instance.SetProgressValue(progress, 100, Handle);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressBar));
            this._cancel = new System.Windows.Forms.Button();
            this._progressBar = new System.Windows.Forms.ProgressBar();
            this._titleLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _cancel
            // 
            resources.ApplyResources(this._cancel, "_cancel");
            this._cancel.Name = "_cancel";
            this._cancel.UseVisualStyleBackColor = true;
            // 
            // _progressBar
            // 
            resources.ApplyResources(this._progressBar, "_progressBar");
            this._progressBar.Name = "_progressBar";
            // 
            // _titleLabel
            // 
            resources.ApplyResources(this._titleLabel, "_titleLabel");
            this._titleLabel.Name = "_titleLabel";
            // 
            // ProgressBar
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this._titleLabel);
            this.Controls.Add(this._progressBar);
            this.Controls.Add(this._cancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "ProgressBar";
            this.Shown += new System.EventHandler(this.ProgressBar_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
