// Stand-in for the upload settings dialog: the real one is WPF, which Mono lacks, so this is Windows Forms.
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
        public Form Dispatcher => this;
    }
}
