/*
 * Builds a fixed-size dialog listing the loaded countries and preselects the current one. On OK it
 * passes the selection to the owner form and then closes. However the dialog closes, the owner is
 * enabled again.
 */
namespace UMSPTUpdater_Only_Web
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The country picker. OK hands the chosen country to the main form; closing re-enables it.
    /// </summary>
    internal class SelectForm : Form
    {
        public SelectForm(MainForm owner, DB_Country current)
        {
            this.owner = owner;
            this.listBox.SetBounds(10, 10, 280, 200);
            this.listBox.Items.AddRange(DB_Country.List.ToArray());
            // FindIndex gives -1 when no entry has current.Id, and that clears the selection.
            // current must not be null.
            this.listBox.SelectedIndex = DB_Country.List.FindIndex(c => c.Id == current.Id);
            this.okButton.SetBounds(110, 220, 80, 30);
            this.okButton.Text = "OK";
            this.okButton.Click += new EventHandler(this.okButton_Click);
            this.ClientSize = new Size(300, 260);
            this.Controls.Add(this.listBox);
            this.Controls.Add(this.okButton);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select country";
            this.FormClosed += new FormClosedEventHandler(this.SelectForm_FormClosed);
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // With no selection, OK leaves the dialog open and tells the owner nothing.
            if (this.listBox.SelectedItem == null)
            {
                return;
            }
            // The owner receives the country before Close raises FormClosed, which re-enables it.
            this.owner.return_selDbForm((DB_Country)this.listBox.SelectedItem);
            this.Close();
        }

        private void SelectForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.owner.Enabled = true;
        }

        private MainForm owner;
        private ListBox listBox = new ListBox();
        private Button okButton = new Button();
    }
}
