/*
 * Account dialog: shows whether an access token is stored and, when the account answers, the space
 * used and allocated, with buttons to sign in or out. It rereads the preferences and queries the
 * account each time it becomes visible, so a caller that reopens it sees the token that sign-in
 * wrote or sign-out cleared. Sign-in and sign-out close it with DialogResult.Retry, and Close
 * closes it with Cancel.
 */
using Dropbox.Api.Users;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dropbox
{
    public class AccountForm : Form
    {
        Label _statusLabel;
        Button _signInButton;
        Button _signOutButton;
        Button _closeButton;

        public AccountForm()
        {
            InitializeComponent();
        }

        void AccountForm_VisibleChanged(object sender, EventArgs e)
        {
            if (!Visible)
                return;
            PreferencesManager.Read();
            var helper = new OAuthHelper();
            SpaceUsage usage = null;
            if (!helper.IsAuthenticated)
                _statusLabel.Text = Properties.Resources.AccountNotLinked;
            else if (RequestManager.DoRequest(() => { usage = helper.Client.Users.GetSpaceUsageAsync().Result; }))
            {
                ulong allocated = usage.Allocation.IsIndividual ? usage.Allocation.AsIndividual.Value.Allocated : usage.Allocation.AsTeam.Value.Allocated;
                // Shifting by 20 gives whole mebibytes: 5,767,168 bytes used shows as 5.
                _statusLabel.Text = string.Format(Properties.Resources.AccountLinked, usage.Used >> 20, allocated >> 20);
            }
            else
                _statusLabel.Text = Properties.Resources.ErrorDropboxCommunicatingBody;
        }

        void _signInButton_Click(object sender, EventArgs e)
        {
            CDropbox.AuthenticateIfNecessary(out _);
        }

        void _signOutButton_Click(object sender, EventArgs e)
        {
            PreferencesManager.Preferences.AccessToken = null;
            PreferencesManager.Write();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this._statusLabel = new Label();
            this._signInButton = new Button();
            this._signOutButton = new Button();
            this._closeButton = new Button();
            this.SuspendLayout();
            this._statusLabel.Bounds = new Rectangle(12, 9, 336, 40);
            this._signInButton.Bounds = new Rectangle(12, 60, 100, 23);
            this._signInButton.DialogResult = DialogResult.Retry;
            this._signInButton.Text = Properties.Resources.SignIn;
            this._signInButton.Click += new EventHandler(this._signInButton_Click);
            this._signOutButton.Bounds = new Rectangle(118, 60, 100, 23);
            this._signOutButton.DialogResult = DialogResult.Retry;
            this._signOutButton.Text = Properties.Resources.SignOut;
            this._signOutButton.Click += new EventHandler(this._signOutButton_Click);
            this._closeButton.Bounds = new Rectangle(248, 60, 100, 23);
            this._closeButton.DialogResult = DialogResult.Cancel;
            this._closeButton.Text = Properties.Resources.Close;
            this.CancelButton = this._closeButton;
            this.ClientSize = new Size(360, 95);
            this.Controls.AddRange(new Control[] { this._statusLabel, this._signInButton, this._signOutButton, this._closeButton });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Text = Properties.Resources.MenuItemAccount;
            this.VisibleChanged += new EventHandler(this.AccountForm_VisibleChanged);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
