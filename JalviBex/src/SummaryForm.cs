/*
 * Main window for uploads. It binds three upload lists (current, paused, completed) to the data
 * sets that StateMachine exposes, and opens one Default window per upload. It keeps those windows
 * in OpenForms and turns every ProgressChanged report from them into a StateMachine call. A
 * Complete or ErrorPause report starts the next queued upload. Load runs the licence check before
 * the data is loaded. Cancelling a paused transfer calls UploadClient on a background worker, and
 * the paused row is removed once that call returns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace JalviBex
{
    public partial class SummaryForm : Form
    {
        /// <summary>
        /// Set when the licence dialog returns Abort just before Application.Exit; it stops
        /// UpdateLicensing from calling itself again and makes FormClosing skip CommitAll. It is
        /// never reset.
        /// </summary>
        private bool _CloseExpiredUnlicensed = false;
        /// <summary>
        /// Set when a trial user answers OK in the licence dialog; once true it stays true, so
        /// later UpdateLicensing calls never recurse.
        /// </summary>
        private bool _ContinueTrial = false;

        public SummaryForm()
        {
            // An exception from InitializeComponent is shown in an ErrorDialog rather than thrown,
            // so the form can still be created with only some controls set up.
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex).Show();
            }
        }

        /// <summary>
        /// Every Default window opened here is added to this list. Resume, pause, cancel and queued
        /// starts find a window by UploadID with a linear search that takes the first match. A
        /// window leaves the list when it reports DialogClosed.
        /// </summary>
        List<Default> OpenForms = new List<Default>();

        protected override void OnClosing(CancelEventArgs e)
        {
            try
            {
                // With no uploads remaining the form closes without asking and without pausing
                // anything.
                if (StateMachine.AnyUploadsRemaining())
                {
                    // Answering no sets Cancel; base.OnClosing still runs, but the form stays
                    // open.
                    if (!UIFunctions.AskQuestion("This will pause all current uploads. Do you want to close?"))
                        e.Cancel = true;
                    else
                    {
                        // Each close takes the window out of OpenForms, so the loop walks a copy.
                        foreach (Default form in OpenForms.ToArray())
                        {
                            // Each open window pauses its own upload before it closes;
                            // StateMachine.PauseAllUploads is then called once, after the loop.
                            form.PauseUpload();
                            form.Close();
                        }
                        StateMachine.PauseAllUploads();
                    }
                }
                base.OnClosing(e);
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex).Show();
            }
        }

        private void HelpLinkLabel_LinkClicked(
            object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Declared outside the try so the failure message can name the path; if the path
            // itself could not be built, the message shows an empty name.
            string HelpFile = "";
            try
            {
                // The path is rebuilt from the executable's folder on each click and replaces the
                // HelpNamespace set at design time. Any exception, not only a missing file, ends
                // in the same message.
                HelpFile = System.Windows.Forms.Application.StartupPath + "\\" + "Blade Transfer Services Client.chm";
                HelpProvider1.HelpNamespace = HelpFile;
                Help.ShowHelp(this, HelpProvider1.HelpNamespace);
            }
            catch
            {
                UIFunctions.ShowMessage("Unable to show help file " + HelpFile + ". The help file may have been deleted. ");
            }
        }

        private void NewUploadLinkLabel_LinkClicked(
            object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // A new upload gets a fresh GUID string as its identifier. The handler is
                // subscribed before Show, and the window is tracked in OpenForms.
                Default form = new Default(Guid.NewGuid().ToString());
                form.ProgressChanged += new ProgressChangedEventHandler(Form_ProgressChanged);
                OpenForms.Add(form);

                form.Show();
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex).Show();
            }
        }

        /// <summary>
        /// Dispatcher for all Default windows: UserState must be a Status, and sender must be a
        /// Default for the New and Resuming cases. Errors here are shown modally.
        /// </summary>
        private void Form_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                Status status = (Status)e.UserState;
                FormState state = status.State;

                switch (state)
                {
                    case FormState.New:
                        // New registers the upload first; only if StateMachine accepts it is a
                        // resume attempted. The window is then told StateMachine's answer as true
                        // or false.
                        if (StateMachine.NewUpload(status.Identifier))
                        {
                            if (StateMachine.ResumeUpload(status.Identifier))
                                ((Default)sender).ResumeUpload(true);
                            else
                                ((Default)sender).ResumeUpload(false);
                        }
                        break;
                    case FormState.Paused:
                        // Paused and Errored both call PauseUpload and differ only in the second
                        // argument, false here and true for Errored.
                        StateMachine.PauseUpload(status.Identifier, false);
                        break;
                    // ErrorPause pauses like Paused, then starts the next queued upload, as
                    // Complete does.
                    case FormState.ErrorPause:
                        StateMachine.PauseUpload(status.Identifier, false);
                        StartQueuedUpload();
                        break;

                    case FormState.Errored:
                        StateMachine.PauseUpload(status.Identifier, true);
                        break;
                    case FormState.Resuming:
                        if (StateMachine.ResumeUpload(status.Identifier))
                            ((Default)sender).ResumeUpload(true);
                        else
                            ((Default)sender).ResumeUpload(false);
                        break;
                    case FormState.Complete:
                        StateMachine.CompleteUpload(status.Identifier);
                        StartQueuedUpload();
                        break;
                    case FormState.DialogClosed:
                        // DialogClosed drops the window from OpenForms, so a later resume of the
                        // same upload builds a new window. An unknown identifier changes nothing.
                        Default closedForm = null;
                        foreach (Default openForm in OpenForms)
                        {
                            if (openForm.UploadID == status.Identifier)
                            {
                                closedForm = openForm;
                                break;
                            }
                        }
                        if (closedForm != null)
                            OpenForms.Remove(closedForm);
                        break;
                }
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex).ShowDialog();
            }
        }
        private void InterruptedLinkLabel_LinkClicked(
            object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Tab indexes follow the order the pages were added: 0 Current, 1 Paused, 2
                // Completed.
                UploadsTabControl.SelectedIndex = 1;
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex).ShowDialog();
            }
        }

        private void PausedLinkLabel_LinkClicked(
            object sender, LinkLabelLinkClickedEventArgs e)
        {
            UploadsTabControl.SelectedIndex = 1;
        }

        private void UploadHistoryLinkLabel_LinkClicked(
                object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Index 2 is HistoryTabPage, titled Completed.
                UploadsTabControl.SelectedIndex = 2;
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex).ShowDialog();
            }
        }

        /// <summary>
        /// Sets the title from the licence state. Enterprise, Site and Standard return at once. A
        /// trial that has not expired shows the days left, then the licence dialog, and returns
        /// whatever the answer. TrialExpired, Invalid, any exception and a state matching no case
        /// show the dialog and fall through to the recursion check.
        /// </summary>
        public void UpdateLicensing()
        {
            try
            {
                // The title is reset to its prefix on every call, so repeated calls do not stack
                // suffixes.
                this.Text = "Blade Transfer Services - ";
                switch (BrivoLix.CurrentLicenseState)
                {
                    case BrivoLix.LicenseState.Enterprise:
                        this.Text += "Enterprise Edition";
                        return;
                    case BrivoLix.LicenseState.Site:
                        this.Text += "Site Edition";
                        return;
                    case BrivoLix.LicenseState.Standard:
                        this.Text += "Standard Edition";
                        return;
                    case BrivoLix.LicenseState.TrialNotExpired:
                        this.Text += "Trial - " + BrivoLix.DaysLeft.ToString() + " days left";

                        DialogResult trialResult = ShowActivationForm();
                        if (trialResult == DialogResult.Abort)
                        {
                            _CloseExpiredUnlicensed = true;
                            Application.Exit();
                        }
                        if (trialResult == DialogResult.OK)
                        {
                            _ContinueTrial = true;
                        }
                        return;
                    case BrivoLix.LicenseState.TrialExpired:
                        if (ShowActivationForm() == DialogResult.Abort)
                        {
                            _CloseExpiredUnlicensed = true;
                            Application.Exit();
                        }
                        break;
                    case BrivoLix.LicenseState.Invalid:
                        if (ShowActivationForm() == DialogResult.Abort)
                        {
                            _CloseExpiredUnlicensed = true;
                            Application.Exit();
                        }
                        break;
                }
            }
            catch
            {
                if (ShowActivationForm() == DialogResult.Abort)
                {
                    _CloseExpiredUnlicensed = true;
                    Application.Exit();
                }
            }

            // Example: the state is Invalid and the dialog returns OK. The switch breaks, both
            // flags are false, and the method calls itself; it reads CurrentLicenseState again,
            // and if that is now Standard it sets the title and returns. It keeps repeating until
            // a licensed state, Abort, or a trial answered OK.
            if (!_CloseExpiredUnlicensed && !_ContinueTrial)
            {
                UpdateLicensing();
            }
        }

        private void SummaryForm_Load(object sender, EventArgs e)
        {
            // Runs first and outside the try, so the licence dialog comes before StateMachine is
            // initialized.
            UpdateLicensing();

            try
            {
                // Initialize must come before reading the three data sets; AutoSizeGrid is called
                // only after every DataSource is set.
                StateMachine.Initialize();
                PausedUploadList.DataSource = StateMachine.PausedDataSet;
                CurrentUploadList.DataSource = StateMachine.CurrentDataSet;
                HistoryUploadList.DataSource = StateMachine.HistoryDataSet;
                CurrentUploadList.AutoSizeGrid();
                PausedUploadList.AutoSizeGrid();
                HistoryUploadList.AutoSizeGrid();
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex).ShowDialog();
            }
        }

        private void SummaryForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // An exit chosen in the licence dialog skips CommitAll; every other close commits
                // all StateMachine data.
                if (!_CloseExpiredUnlicensed)
                {
                    StateMachine.CommitAll();
                }
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex).ShowDialog();
            }
        }

        /// <summary>
        /// Shared row-action handler: the History list is wired to it directly, and the Current
        /// list forwards to it. Resume reuses or creates a window and then asks StateMachine. Pause
        /// acts only on an open window. For Delete, the result depends on which list is the Sender.
        /// </summary>
        private void PausedUploadList_UploadRowAction(object Sender, UploadListUserControl.UploadRowActionEventArgs e)
        {
            try
            {
                Default form = null;
                string uploadID = null;
                switch (e.RowActionSelected)
                {
                    case RowActionType.Resume:
                        uploadID = e.UploadRow.UploadID;
                        form = null;
                        foreach (Default openForm in OpenForms)
                        {
                            if (openForm.UploadID == uploadID)
                            {
                                form = openForm;
                                break;
                            }
                        }
                        if (form == null)
                        {
                            // A window is rebuilt from the row's stored file name, server address,
                            // CRC flag and retry count, and tracked and subscribed like a new
                            // upload.
                            form = new Default(e.UploadRow.UploadID, e.UploadRow.FileName, e.UploadRow.ServerAddress, e.UploadRow.CRCCheck, e.UploadRow.RetryCount);
                            OpenForms.Add(form);
                            form.ProgressChanged += new ProgressChangedEventHandler(Form_ProgressChanged);
                            form.Show();
                        }
                        if (StateMachine.ResumeUpload(uploadID))
                            form.ResumeUpload(true);
                        else
                            form.ResumeUpload(false);
                        break;

                    case RowActionType.Pause:
                        form = null;
                        uploadID = e.UploadRow.UploadID;
                        foreach (Default openForm in OpenForms)
                        {
                            if (openForm.UploadID == uploadID)
                            {
                                form = openForm;
                                break;
                            }
                        }
                        // With no open window for the upload, Pause does nothing.
                        if (form != null)
                            form.PauseUpload();
                        break;

                    case RowActionType.Delete:
                        try
                        {
                            // From the Paused list, Delete closes the upload's window and cancels
                            // the transfer on the background worker.
                            if (Sender == PausedUploadList)
                            {
                                // The Cancelling status blocks a second request for the same row;
                                // the status is set only after the worker starts.
                                if (e.UploadRow.Status == "Cancelling")
                                {
                                    UIFunctions.ShowMessage("This transfer is already being cancelled");
                                    break;
                                }

                                if (UIFunctions.AskQuestion("Are you sure you wish to cancel this transfer?"))
                                {

                                    uploadID = e.UploadRow.UploadID;
                                    foreach (Default openForm in OpenForms)
                                    {
                                        if (openForm.UploadID == uploadID)
                                        {
                                            openForm.Close();
                                            break;
                                        }
                                    }
                                    try
                                    {
                                        // There is one worker, so only one cancel can run at a
                                        // time.
                                        CancelTransferBackgroundWorker.RunWorkerAsync(uploadID);
                                    }
                                    catch (InvalidOperationException ex)
                                    {
                                        // The busy case is recognised by the exact exception
                                        // message text; any other InvalidOperationException goes
                                        // to the outer catch.
                                        if (ex.Message == "This BackgroundWorker is currently busy and cannot run multiple tasks concurrently.")
                                        {
                                            UIFunctions.ShowMessage("Unable to delete this upload at this time. Please try again later.");
                                            break;
                                        }
                                        else
                                        {
                                            throw;
                                        }
                                    }
                                    
                                    // The row is only marked here;
                                    // CancelTransferBackgroundWorker_RunWorkerCompleted deletes it
                                    // later.
                                    e.UploadRow.Status = "Cancelling";
                                }
                            }

                            // From the History list, the row is deleted and committed at once.
                            // Touching a row that is already deleted raises
                            // DeletedRowInaccessibleException, which the catch below turns into a
                            // message. For the Current list neither Sender check matches, so
                            // Delete does nothing.
                            if (Sender == HistoryUploadList)
                            {
                                if (UIFunctions.AskQuestion("Are you sure you wish to delete this completed transfer?"))
                                {
                                    e.UploadRow.Delete();
                                    StateMachine.CommitAll();
                                }
                            }
                        }
                        catch (System.Data.DeletedRowInaccessibleException)
                        {
                            UIFunctions.ShowMessage("Unable to delete this upload at this time. Please try again later.");
                        }
                        break;

                }
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex).ShowDialog();
            }
        }

        private void AboutLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                new AboutJalviBex().ShowDialog();
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex).ShowDialog();
            }
        }

        private void CurrentUploadList_UploadRowAction(object Sender, UploadListUserControl.UploadRowActionEventArgs e)
        {
            // Sender stays CurrentUploadList, which matters in the Delete branch.
            PausedUploadList_UploadRowAction(Sender, e);
        }

        private void PausedUploadList_RowDeleting(object sender, DataGridViewRowCancelEventArgs e)
        {
            // The grid's own removal is cancelled, and the bound DataRowView's typed row goes
            // through the Delete action instead, with its own confirmation and cancellation.
            e.Cancel = true;
            UploadListDataSet.UploadsRow row = (UploadListDataSet.UploadsRow)((System.Data.DataRowView)e.Row.DataBoundItem).Row;
            PausedUploadList_UploadRowAction(sender, new UploadListUserControl.UploadRowActionEventArgs(row, (RowActionType.Delete)));
        }

        private void HistoryUploadList_RowDeleting(object sender, DataGridViewRowCancelEventArgs e)
        {
            // The answer decides whether the grid removes the completed row itself.
            if (UIFunctions.AskQuestion("Are you sure you wish to delete this completed transfer?"))
                e.Cancel = false;
            else
                e.Cancel = true;
        }

        private void CancelTransferBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // An error from DoWork is wrapped and shown, and no row is removed.
                if (e.Error != null)
                {
                    throw new ApplicationException("An error occurred wile cancelling transfer", e.Error);
                }

                System.Data.DataView view = new System.Data.DataView(StateMachine.PausedDataSet.Uploads);
                // For result id x the filter reads "[<UploadID column name>] = 'x'". At most the
                // first match is deleted; with no match nothing happens.
                view.RowFilter =
                    "[" +
                    StateMachine.PausedDataSet.Uploads.UploadIDColumn.ColumnName +
                    "] = '" + (string)e.Result + "'";
                if (view.Count > 0)
                {
                    view.Delete(0);
                }
            }
            catch (Exception ex)
            {
                new ErrorDialog(ex).ShowDialog();
            }
        }

        private void CancelTransferBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread; the client is disposed after the call.
            using (JalviBex.Upload.UploadClient uploadClient = new JalviBex.Upload.UploadClient())
            {
                uploadClient.CancelUpload((string)e.Argument);
            }
            // The id is passed back as Result so the completed handler knows which paused row to
            // remove.
            e.Result = e.Argument;
        }

        /// <summary>
        /// Starts the next queued upload, if any: a null row from StateMachine returns at once. The
        /// window is reused or built as in Resume, then StateMachine is asked to resume and the
        /// window gets the answer.
        /// </summary>
        private void StartQueuedUpload()
        {
            UploadListDataSet.UploadsRow row = StateMachine.GetNextQueuedUpload();
            if (row == null)
                return;

            string uploadID = row.UploadID;
            Default form = null;
            foreach (Default openForm in OpenForms)
            {
                if (openForm.UploadID == uploadID)
                {
                    form = openForm;
                    break;
                }
            }
            if (form == null)
            {
                form = new Default(row.UploadID, row.FileName, row.ServerAddress, row.CRCCheck, row.RetryCount);
                OpenForms.Add(form);
                form.ProgressChanged += new ProgressChangedEventHandler(Form_ProgressChanged);
                form.Show();
            }
            if (StateMachine.ResumeUpload(uploadID))
                form.ResumeUpload(true);
            else
                form.ResumeUpload(false);
        }

        private void PausedUploadList_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Shows the licence dialog and disposes it when it closes (closing does not dispose a modal
        /// form): left to the finalizer at exit, it lays itself out again, to let go of the message
        /// boxes that it owns, after its fonts are gone.
        /// </summary>
        private static DialogResult ShowActivationForm()
        {
            using (ActivationForm form = new ActivationForm())
            {
                return form.ShowDialog();
            }
        }

        private void ProductKeyLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Any result except Abort refreshes the title through UpdateLicensing; Abort here
            // neither exits nor changes anything.
            if (ShowActivationForm() != DialogResult.Abort)
            {
                UpdateLicensing();
            }
        }
    }
}
