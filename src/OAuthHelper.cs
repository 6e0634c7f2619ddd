/*
 * Links the plug-in to a Dropbox account with the PKCE code flow and keeps the access token in the
 * preferences. Login shows the authorize address in an input box, exchanges the code the user
 * pastes back for a token and saves it; an empty answer or a failed exchange returns false and
 * leaves the stored token as it was. IsAuthenticated only checks that a token is stored, not that
 * the service still accepts it.
 */
using Dropbox.Api;
using Microsoft.VisualBasic;
using System.Windows.Forms;

namespace Dropbox
{
    public class OAuthHelper
    {
        // Set to the key of the Dropbox app for the real service.
        const string AppKey = "YOUR_APP_KEY";

        public bool IsAuthenticated => !string.IsNullOrEmpty(PreferencesManager.Preferences.AccessToken);

        public DropboxClient Client => new DropboxClient(PreferencesManager.Preferences.AccessToken);

        public bool Login()
        {
            var flow = new PKCEOAuthFlow();
            var uri = flow.GetAuthorizeUri(OAuthResponseType.Code, AppKey);
            string code = Interaction.InputBox(string.Format(Properties.Resources.LoginPrompt, uri), Properties.Resources.UploadingWindowTitle);
            if (string.IsNullOrEmpty(code))
                return false;

            OAuth2Response response = null;
            if (!RequestManager.DoRequest(() => { response = flow.ProcessCodeFlowAsync(code, AppKey).Result; }))
            {
                MessageBox.Show(Properties.Resources.ErrorDropboxCommunicatingBody, Properties.Resources.ErrorDropboxCommunicatingHeader, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            PreferencesManager.Preferences.AccessToken = response.AccessToken;
            PreferencesManager.Write();
            return true;
        }
    }
}
