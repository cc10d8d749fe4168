/*
 * Remembers a progress bar and label and zeroes the bar. It then writes each reported percentage
 * to both, so UploadInProgress must run before ShowProgress.
 */
using System.Windows.Forms;
namespace App {
  internal sealed class UIActionHelper {
    private ProgressBar progressBar;
    private Label progressLabel;

    public void UploadInProgress(ProgressBar bar, Label label) {
      progressBar = bar;
      progressLabel = label;
      progressBar.Value = 0;
    }

    public void ShowProgress(int percent) {
      progressBar.Value = percent;
      progressLabel.Text = percent + "%";
    }
  }
}
