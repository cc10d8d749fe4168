/*
 * A Windows Forms updater window that polls for a USB device on a worker thread, checks it step by
 * step, and then lets the user start an update. The connection thread runs the checks in a fixed
 * order: port, command, config fetch, version. Any failure resets the device, shows a red status
 * and ends the thread. Only full success enables the upload button. Clicking upload either opens a
 * modal SelectForm for a country database or starts the download thread directly; return_selDbForm
 * starts that thread too, with a chosen DB_Country. Both threads share UIDelegate for flags and
 * display text.
 */
namespace UMSPTUpdater_Only_Web
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    public class MainForm : Form
    {
        // Methods
        public MainForm()
        {
            this.SerialPortWrapper = new App.DriveUpdater();
            this.USB_Serial = new App.FeatureFlags();
            this.Ultility = new App.Utility();
            this.UploaderFuncs = new App.RemoteConfigLoader();
            this.MS809_2_Object = new App.SyncClient();
            this.DBCountry = new DB_Country();
            this.UMSWriter = new App.DbFileWriter();
            this.UIActions = new App.UIActionHelper();
            this.Param = new App.UpdateParam();
            this.UIDelegate = new App.ConfigTarget();
            // Controls are null until InitializeComponent runs, so it must come before
            // SetButtonsEnabled, SetCheckBoxState and UploadInProgress touch them.
            this.InitializeComponent();
            this.MaximizeBox = false;
            this.SetButtonsEnabled(false, false);
            this.SetCheckBoxState(false, false, false, "");
            this.UIActions.UploadInProgress(this.progressBar1, this.label461);
            // The polling thread starts only after the controls exist, since it writes to labels
            // and the checkbox. It is a foreground thread, so it keeps running until the process
            // exits.
            this.USB_Connection_EventThread = new Thread(new ThreadStart(this.USB_Connection_Thread));
            this.USB_Connection_EventThread.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if ((disposing && (this.components != null)))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));
            this.button9 = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.uploadBtn = new System.Windows.Forms.Button();
            this.label461 = new System.Windows.Forms.Label();
            this.label462 = new System.Windows.Forms.Label();
            this.label463 = new System.Windows.Forms.Label();
            this.chkBoxConStatus = new System.Windows.Forms.CheckBox();
            this.pictureBoxTop = new PictureBox();
            ((ISupportInitialize)(this.pictureBoxTop)).BeginInit();
            this.SuspendLayout();
            // 
            // button9
            // 
            this.button9.FlatStyle = FlatStyle.Popup;
            this.button9.Font = new System.Drawing.Font("Microsoft Sans Serif", ((float)(14.25F)), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button9.Location = new System.Drawing.Point(715, 651);
            this.button9.Name = "button9";
            this.button9.Size = new System.Drawing.Size(332, 38);
            this.button9.TabIndex = 0;
            this.button9.Text = "MSRT Upload & Setting Test";
            this.button9.UseVisualStyleBackColor = true;
            this.button9.Enabled = false;
            this.button9.Click += new System.EventHandler(this.button9_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.BackColor = System.Drawing.Color.White;
            this.progressBar1.Location = new System.Drawing.Point(5, 608);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(1042, 21);
            this.progressBar1.Style = ProgressBarStyle.Continuous;
            this.progressBar1.TabIndex = 1;
            // 
            // uploadBtn
            // 
            this.uploadBtn.FlatStyle = FlatStyle.Popup;
            this.uploadBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", ((float)(14.25F)), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uploadBtn.Location = new System.Drawing.Point(376, 651);
            this.uploadBtn.Name = "uploadBtn";
            this.uploadBtn.Size = new System.Drawing.Size(332, 38);
            this.uploadBtn.TabIndex = 2;
            this.uploadBtn.Text = "MSRT Update Start";
            this.uploadBtn.UseVisualStyleBackColor = true;
            this.uploadBtn.Click += new System.EventHandler(this.UploadBtn_Click);
            // 
            // label461
            // 
            this.label461.AutoSize = true;
            this.label461.BackColor = System.Drawing.Color.Transparent;
            this.label461.Font = new System.Drawing.Font("Microsoft Sans Serif", ((float)(15.75F)), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label461.Location = new System.Drawing.Point(92, 53);
            this.label461.Name = "label461";
            this.label461.Size = new System.Drawing.Size(256, 28);
            this.label461.TabIndex = 3;
            this.label461.Text = "label461";
            this.label461.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label462
            // 
            this.label462.AutoSize = true;
            this.label462.Font = new System.Drawing.Font("Microsoft Sans Serif", ((float)(15.75F)), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label462.Location = new System.Drawing.Point(92, 91);
            this.label462.Name = "label462";
            this.label462.Size = new System.Drawing.Size(256, 28);
            this.label462.TabIndex = 4;
            this.label462.Text = "label462";
            // 
            // label463
            // 
            this.label463.AutoSize = true;
            this.label463.Font = new System.Drawing.Font("Microsoft Sans Serif", ((float)(15.75F)), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label463.Location = new System.Drawing.Point(92, 128);
            this.label463.Name = "label463";
            this.label463.Size = new System.Drawing.Size(256, 28);
            this.label463.TabIndex = 5;
            this.label463.Text = "label463";
            // 
            // chkBoxConStatus
            // 
            this.chkBoxConStatus.AutoSize = true;
            this.chkBoxConStatus.Checked = true;
            this.chkBoxConStatus.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkBoxConStatus.Enabled = false;
            this.chkBoxConStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", ((float)(12F)), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkBoxConStatus.Location = new System.Drawing.Point(726, 11);
            this.chkBoxConStatus.Name = "chkBoxConStatus";
            this.chkBoxConStatus.Size = new System.Drawing.Size(283, 147);
            this.chkBoxConStatus.TabIndex = 6;
            this.chkBoxConStatus.Text = "chkBoxConStatus";
            this.chkBoxConStatus.UseVisualStyleBackColor = true;
            this.chkBoxConStatus.Visible = false;
            // 
            // pictureBoxTop
            // 
            this.pictureBoxTop.BackgroundImage = ((Image)(resources.GetObject("pictureBoxTop.BackgroundImage")));
            this.pictureBoxTop.Image = ((Image)(resources.GetObject("pictureBoxTop.Image")));
            this.pictureBoxTop.Location = new System.Drawing.Point(5, 5);
            this.pictureBoxTop.Name = "pictureBoxTop";
            this.pictureBoxTop.Size = new System.Drawing.Size(1046, 596);
            this.pictureBoxTop.TabIndex = 7;
            this.pictureBoxTop.TabStop = false;
            //
            // MainForm
            //
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(1056, 702);
            this.Controls.Add(this.label462);
            this.Controls.Add(this.label463);
            this.Controls.Add(this.chkBoxConStatus);
            this.Controls.Add(this.button9);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.uploadBtn);
            this.Controls.Add(this.label461);
            this.Controls.Add(this.pictureBoxTop);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "UMSPT Updater";
            this.FormClosed += new FormClosedEventHandler(this.UMSPT_Option);
            ((ISupportInitialize)(this.pictureBoxTop)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Polls until WaitForDevice returns 1. If the feature check fails, it shows "not
        /// supported" and keeps polling. If it passes, every exit path returns, so the thread runs
        /// the checks for one device only.
        /// </summary>
        public void USB_Connection_Thread()
        {
            // Turns off the WinForms check that would otherwise throw when this worker thread sets
            // control properties directly, as ShowStatus and setMsg do below.
            Control.CheckForIllegalCrossThreadCalls = false;
            while (true)
            {
                // Pauses 0x8D milliseconds between polls so the loop does not spin.
                Thread.Sleep(0x8D);
                if (this.SerialPortWrapper.WaitForDevice() == 1)
                {
                    this.UIDelegate.StatusCode = this.SerialPortWrapper.GetStatusCode();
                    this.ShowStatus(Color.RoyalBlue, Messages.Device_Connection, true);
                    if (this.USB_Serial.IsFeatureEnabled())
                    {
                        this.UIDelegate.Serial_connection_Open(this.SerialPortWrapper, this.UIDelegate.StatusCode);
                        if (!this.Ultility.IsPortOpen(this.UIDelegate))
                        {
                            // StatusFlag is written only while it is still 0, so the first failure
                            // code stays. For example, a later command failure (2) does not
                            // overwrite an earlier port failure (1).
                            if (App.UpdateState.StatusFlag == 0)
                            {
                                App.UpdateState.StatusFlag = 1;
                            }
                            this.SerialPortWrapper.ResetScsiDevice();
                            this.ShowStatus(Color.Red, "USB connection device is invalid", true);
                            return;
                        }
                        if (!this.Ultility.CheckValidCommand(this.UIDelegate))
                        {
                            if (App.UpdateState.StatusFlag == 0)
                            {
                                App.UpdateState.StatusFlag = 2;
                            }
                            this.SerialPortWrapper.ResetScsiDevice();
                            this.ShowStatus(Color.Red, "The device is invalid", true);
                            return;
                        }
                        if (!this.UploaderFuncs.TryFetchConfig(this.UIDelegate))
                        {
                            this.SerialPortWrapper.ResetScsiDevice();
                            this.ShowStatus(Color.Red, "Serial open fail!", true);
                            return;
                        }
                        // CheckVersionUpdate also receives the checkbox, which it may use to fill
                        // the CheckBox fields of UIDelegate that are read below.
                        if (!this.Param.CheckVersionUpdate(this.SerialPortWrapper, this.UIDelegate, this.chkBoxConStatus))
                        {
                            this.SerialPortWrapper.ResetScsiDevice();
                            this.ShowStatus(Color.Red, "A device connected a wrong COM PORT (MS809 Only use USB VCOM Port)", true);
                            return;
                        }
                        // Visibility is set on the UI thread through BeginInvoke. It is always
                        // true inside this branch, because it copies the flag just tested.
                        // Checked, Enabled and Text are assigned straight from UIDelegate.
                        if (this.UIDelegate.isInvokeRequired)
                        {
                            this.chkBoxConStatus.BeginInvoke((MethodInvoker)delegate
                            {
                                this.chkBoxConStatus.Visible = this.UIDelegate.isInvokeRequired;
                            });
                            this.chkBoxConStatus.Checked = this.UIDelegate.CheckBoxState;
                            this.chkBoxConStatus.Enabled = this.UIDelegate.CheckBoxEnabled;
                            this.chkBoxConStatus.Text = this.UIDelegate.CheckBoxText;
                        }
                        this.ShowStatus(Color.RoyalBlue, Messages.Device_Status, true);
                        this.setMsg(Color.RoyalBlue, this.UIDelegate.FwVersionText, this.UIDelegate.FwInfoText, this.UIDelegate.StatusText);
                        // Enables only the update button; the test button stays disabled.
                        this.SetButtonsEnabled(true, false);
                        return;
                    }
                    this.ShowStatus(Color.Red, Messages.Device_Not_Supported, true);
                }
            }
        }

        /// <summary>
        /// Runs the database step only when DBDownloadFlag is set and FallBackDownloadFlag is 0,
        /// which is the SelectForm path. A failed country fetch ends the thread, but a failed
        /// version check only shows a message, and the firmware step still runs.
        /// </summary>
        public void USB_Download_Thread()
        {
            if (this.UIDelegate.DBDownloadFlag)
            {
                if (this.UIDelegate.FallBackDownloadFlag == 0)
                {
                    if (!this.MS809_2_Object.FetchCountryData(this.UIDelegate, this.DBCountry))
                    {
                        this.ShowStatus(Color.Red, "Download DB fail!", true);
                        return;
                    }
                    if (!this.Param.CheckVersionUpdate(this.SerialPortWrapper, this.UIDelegate, this.chkBoxConStatus))
                    {
                        this.ShowStatus(Color.Red, "MS809 DB update fail!", true);
                    }
                    this.setMsg(Color.RoyalBlue, this.UIDelegate.DbVersionText, this.UIDelegate.DbInfoText, this.UIDelegate.StatusText);
                }
            }
            // The firmware step needs CheckVersionFile to succeed and then VerifyFirFile. Only
            // then is the version re-read and the status shown in green as done.
            if (this.UMSWriter.CheckVersionFile(this.SerialPortWrapper, this.UIActions, this.UIDelegate))
            {
                // A failed firmware verify shows an error and ends the thread, as the other
                // failures do.
                if (!this.Ultility.VerifyFirFile(this.UIDelegate))
                {
                    this.ShowStatus(Color.Red, "MS809 FW update fail!", true);
                    return;
                }
                this.Param.CheckVersionUpdate(this.SerialPortWrapper, this.UIDelegate, this.chkBoxConStatus);
                this.setMsg(Color.Green, this.UIDelegate.FwVersionText, this.UIDelegate.FwInfoText, this.UIDelegate.StatusText);
                this.ShowStatus(Color.Green, Messages.Update_Done, true);
                return;
            }
            this.ShowStatus(Color.Red, Messages.Update_Failed, true);
        }

        /// <summary>
        /// There are three cases. With FallBackDownloadFlag 0 and DBDownloadFlag set, a modal
        /// SelectForm opens while this form is disabled. With FallBackDownloadFlag 0 and no DB
        /// flag, the click does nothing. With any non-zero FallBackDownloadFlag, the download
        /// thread starts at once.
        /// </summary>
        private void UploadBtn_Click(object sender, System.EventArgs e)
        {
            if (this.UIDelegate.FallBackDownloadFlag == 0)
            {
                if (this.UIDelegate.DBDownloadFlag)
                {
                    // SelectForm gets this form and the current DBCountry. return_selDbForm is
                    // public so that a chosen country can be handed back.
                    SelectForm form = new SelectForm(this, this.DBCountry);
                    this.Enabled = false;
                    form.ShowDialog();
                    form.Dispose();
                    return;
                }
            }
            else
            {
                // The user's checkbox choice is copied into UIDelegate and the box is locked, so
                // the value the download thread reads cannot change during the update.
                this.UIDelegate.CheckBoxState = this.chkBoxConStatus.Checked;
                this.chkBoxConStatus.Enabled = false;
                this.SetButtonsEnabled(false, false);
                this.ShowStatus(Color.RoyalBlue, Messages.Device_Status, true);
                this.setMsg(Color.RoyalBlue, this.UIDelegate.DbVersionText, this.UIDelegate.DbInfoText, this.UIDelegate.StatusText);
                this.USB_Download_EventThread = new Thread(new ThreadStart(this.USB_Download_Thread));
                this.USB_Download_EventThread.Start();
            }
        }

        /// <summary>
        /// Replaces DBCountry with the selection before starting the thread, so FetchCountryData
        /// uses the chosen country.
        /// </summary>
        public void return_selDbForm(DB_Country db_country_selected)
        {
            this.UIDelegate.CheckBoxState = this.chkBoxConStatus.Checked;
            this.chkBoxConStatus.Enabled = false;
            this.DBCountry = db_country_selected;
            this.SetButtonsEnabled(false, false);
            this.ShowStatus(Color.RoyalBlue, Messages.Device_Status, true);
            this.USB_Download_EventThread = new Thread(new ThreadStart(this.USB_Download_Thread));
            this.USB_Download_EventThread.Start();
        }

        private void button9_Click(object sender, EventArgs e)
        {
        }

        private void SetButtonsEnabled(bool uploadEnabled, bool testEnabled)
        {
            this.uploadBtn.Enabled = uploadEnabled;
            this.button9.Enabled = testEnabled;
        }

        /// <summary>
        /// msg1 feeds label462, msg2 feeds label463 and msg3 feeds the window title. Both
        /// invalid-device texts are shown in the title as a reconnect hint. For example, "The
        /// device is invalid" gives Title_prefix + "Connection Error: Reconnect USB".
        /// </summary>
        private void setMsg(Color color, string msg1, string msg2, string msg3)
        {
            if ((msg3 == "USB connection device is invalid") || (msg3 == "The device is invalid"))
            {
                msg3 = "Connection Error: Reconnect USB";
            }
            this.label462.ForeColor = color;
            this.label463.ForeColor = color;
            // If msg1 or msg3 is empty, Substring(0, 0) adds nothing, so label462 shows only
            // Prefix_space and one space.
            if ((msg1 == "") || (msg3 == ""))
            {
                this.label462.Text = Messages.Prefix_space + " " + msg1.Substring(0, 0);
            }
            else
            {
                this.label462.Text = Messages.Prefix_space + msg1;
            }
            this.label463.Text = Messages.Prefix_info + msg2;
            this.Text = Messages.Title_prefix + msg3;
        }

        private void ShowStatus(Color color, string message, bool pictureEnabled)
        {
            this.label461.ForeColor = color;
            this.label461.Text = message;
            this.pictureBoxTop.Enabled = pictureEnabled;
        }

        private void SetCheckBoxState(bool visible, bool enabled, bool isChecked, string text)
        {
            this.chkBoxConStatus.Checked = isChecked;
            this.chkBoxConStatus.Visible = visible;
            this.chkBoxConStatus.Enabled = enabled;
            this.chkBoxConStatus.Text = text;
        }

        /// <summary>
        /// Resets the device and then calls Environment.Exit. Exit ends the process even while the
        /// foreground polling thread is still looping, which closing the form alone would not do.
        /// </summary>
        private void UMSPT_Option(object sender, FormClosedEventArgs e)
        {
            this.SerialPortWrapper.ResetScsiDevice();
            Environment.Exit(0);
        }

        private IContainer components;
        private Button button9;
        private ProgressBar progressBar1;
        private Button uploadBtn;
        private Label label461;
        private Label label462;
        private Label label463;
        private CheckBox chkBoxConStatus;
        private PictureBox pictureBoxTop;
        private Thread USB_Connection_EventThread;
        private Thread USB_Download_EventThread;
        private App.DriveUpdater SerialPortWrapper;
        private App.FeatureFlags USB_Serial;
        private App.Utility Ultility;
        private App.RemoteConfigLoader UploaderFuncs;
        private App.SyncClient MS809_2_Object;
        private DB_Country DBCountry;
        private App.DbFileWriter UMSWriter;
        private App.UIActionHelper UIActions;
		private App.UpdateParam Param;
		/// <summary>
		/// UIDelegate is shared by the UI thread and both worker threads. It carries status codes,
		/// download flags, checkbox state and the version and info texts shown in the labels.
		/// </summary>
		private App.ConfigTarget UIDelegate;
    }
}
