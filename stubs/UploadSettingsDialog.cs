// Stand-in for the WPF upload settings dialog, in Windows Forms: Mono has no WPF.
using System.Windows.Forms;

namespace TechSmith.WPF
{
    public interface ISaveable { void Save(); }

    public class UploadSettingsDialog : Form
    {
        public UploadSettingsDialog(ISaveable viewModel)
        {
            var ok = new Button { Text = "OK", Dock = DockStyle.Bottom };
            ok.Click += (s, e) => { viewModel.Save(); DialogResult = true; Close(); };
            CancelButton = new Button { Text = "Cancel", Dock = DockStyle.Bottom, DialogResult = System.Windows.Forms.DialogResult.Cancel };
            Controls.AddRange(new Control[] { new PropertyGrid { SelectedObject = viewModel, Dock = DockStyle.Fill }, ok, (Button)CancelButton });
            Text = "Dropbox";
        }

        public new bool? DialogResult { get; private set; }
        /// <summary>
        /// The form itself, where a WPF window gives a Dispatcher.
        /// </summary>
        public Form Dispatcher => this;
    }
}
