/*
 * A Windows Forms window that runs one file transfer: it collects the file, server URL and
 * credentials, hands a Data work item to a BackgroundWorker, and shows the transfer's progress and
 * failures in its controls. On the worker, DoWork creates an UploadClient, starts a new upload or
 * restarts one by identifier, and turns client failures into typed exceptions. The client's
 * progress events are relayed through ReportProgress to ProcessProgressChanged, which maps state
 * strings such as PROCESSING or COMPLETED onto SetFormState. SetFormState enables or hides
 * controls for each FormState, records _CurrentState, and for several states raises the form's own
 * ProgressChanged event with a Status for outside listeners. RunWorkerCompleted sorts the
 * exception types into messages and the next state. _upload is shared between the worker and the
 * UI thread: it is set while DoWork runs, cleared in DoWork's finally block, and checked by
 * PauseUpload and ResumeUpload.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Net;
using System.IO;
using System.Windows.Forms;

using JalviBex.Upload;
using JalviBex.MimeTro;
using JalviBex;

using Microsoft.Web.Services3;

namespace JalviBex
{
	/// <summary>
	/// Signature for a handler that receives an error as message text.
	/// </summary>
	public delegate void UploadError(string message);

	/// <summary>
	/// Transfer window for a single upload. _UploadID starts empty unless a constructor taking
	/// uploadID sets it, and it is cleared again when the transfer reports COMPLETED.
	/// </summary>
	public class Default : System.Windows.Forms.Form
	{
		/// <summary>
		/// Work item passed to the background worker. Restart defaults to false, which starts a new
		/// upload; a restart needs only Identifier, and FileName for its error messages.
		/// </summary>
		internal struct Data
		{
			public string Identifier;
			public string FileName;
			public int NumOfThreads;
			/// <summary>
			/// Copied from ErrorRetryUpDown; that control's tooltip describes -1 as retrying
			/// without limit.
			/// </summary>
			public int NumOfRetries;
			public bool CRCCheck;
			public string Url;
			/// <summary>
			/// When true, DoWork calls RestartUpload with Identifier alone, and the remaining
			/// fields are only read for error text.
			/// </summary>
			public bool Restart;
			/// <summary>
			/// Null when no credentials were picked or the authentication dialog was not confirmed
			/// with OK.
			/// </summary>
			public NetworkCredential Credentials;
		}

		/// <summary>
		/// Outside listeners get a Status as UserState, with percentage always 0; this is separate
		/// from the worker's own progress reports.
		/// </summary>
		public event ProgressChangedEventHandler ProgressChanged;
		/// <summary>
		/// Non-null only while DoWork's using block runs; PauseUpload and ResumeUpload read it from
		/// the UI thread to see if a transfer is active.
		/// </summary>
		private UploadClient _upload = null;

		/// <summary>
		/// Only SetFormState writes this, and the Resuming and DialogClosed cases leave it
		/// unchanged.
		/// </summary>
		private FormState _CurrentState = FormState.New;
		private System.Net.NetworkCredential _Credentials = null;

		/// <summary>
		/// Start of the current timing window in GetTimeLeft; reset on each estimate.
		/// </summary>
		private DateTime _startTime = DateTime.MinValue;

		#region Upload Form/Restart Form Code
		/// <summary>
		/// The chain runs this() first, so InitializeComponent has created the controls before this
		/// body fills them; then this(uploadID) stores the identifier.
		/// </summary>
		public Default(string uploadID, string fileName, string url, bool doCRCCheck, int retryCount) : this(uploadID)
		{
			this.Text = "Transfer " + GetFileName(fileName);
			FilePathTextBox.Text = fileName;
			UploadURLTextBox.Text = url;
			CRCCheckBox.Checked = doCRCCheck;
			ErrorRetryUpDown.Value = retryCount;
		}

		public Default(string uploadID) : this()
		{
			_UploadID = uploadID;
		}
		#endregion

		private string _UploadID = "";
		/// <summary>
		/// Byte count at the start of the timing window; -1 means no baseline yet, so the next
		/// GetTimeLeft call only records one.
		/// </summary>
		private long _startByte = -1;
		/// <summary>
		/// Previous elapsed span used to smooth the rate; TimeSpan.MinValue means there is none
		/// yet.
		/// </summary>
		private TimeSpan _lastTimeToDate = TimeSpan.MinValue;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox FilePathTextBox;
		private System.Windows.Forms.Button SelectFileButton;
		private System.Windows.Forms.TextBox UploadURLTextBox;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button SelectUploadServerButton;
		private System.Windows.Forms.Button UploadButton;
		private System.Windows.Forms.ProgressBar UploadProgressBar;
		private System.Windows.Forms.Label StatusInfoLabel;
		private System.Windows.Forms.Label UploadIDLabel;
		private System.Windows.Forms.OpenFileDialog FileToUploadDialog;
		private System.Windows.Forms.Button PauseUploadButton;
		private System.Windows.Forms.Button ResumeButton;
		private System.Windows.Forms.Label AuthenticationInfoLabel;
		private System.Windows.Forms.LinkLabel AuthenticateLinkLabel;
		private System.Windows.Forms.Button CloseButton;
		private System.Windows.Forms.Label UploadedLabel;
		private System.ComponentModel.BackgroundWorker BackGroundProcessor;
		private System.Windows.Forms.NumericUpDown ErrorRetryUpDown;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox CRCCheckBox;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Timer RefreshTimer;
		private System.Windows.Forms.ToolTip toolTip2;
		/// <summary>
		/// Counts shown by ReportError in the progress bar tooltip; _CRCFailureCount only rises on
		/// the retry-forever integrity path in RunWorkerCompleted.
		/// </summary>
		private int _errorCount = 0;
		private int _CRCFailureCount = 0;

		/// <summary>
		/// Any failure while building the controls or wiring the worker is shown in an ErrorDialog
		/// rather than thrown, so the constructor still returns a form.
		/// </summary>
		public Default()
		{
			try
			{

			//
			// Required for Windows Form Designer support
			//
				InitializeComponent();

				// The worker's three events are wired here, not in InitializeComponent; without
				// them RunWorkerAsync would do nothing visible.
				BackGroundProcessor.DoWork += new DoWorkEventHandler(this.BackGroundProcessor_DoWork);
				BackGroundProcessor.ProgressChanged += new ProgressChangedEventHandler(this.BackGroundProcessor_ProgressChanged);
				BackGroundProcessor.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.BackGroundProcessor_RunWorkerCompleted);
			}

			catch(Exception ex)
			{
				new ErrorDialog(ex).ShowDialog();
			}
		}


		/// <summary>
		/// Closing is refused while initializing or finalising. During a running transfer the user
		/// is asked, and a yes pauses the transfer before the form closes.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			try
			{
				if(CurrentState == FormState.InProgress)
				{
					if(!UIFunctions.AskQuestion("This will pause the transfer."))
					{
						e.Cancel = true;
						return;
					}
					else
					{
						PauseUpload();

					}
				}
				else if(CurrentState == FormState.Completing)
				{
					UIFunctions.ShowMessage("Cannot close while finalising transfer.");
					e.Cancel = true;
					return;
				}
				else if(CurrentState == FormState.Initializing)
				{
					UIFunctions.ShowMessage("Cannot close while initializing transfer.");
					e.Cancel = true;
					return;
				}

				base.OnClosing (e);
				
				// Tells ProgressChanged listeners that this window has gone, using the current
				// _UploadID.
				SetFormState(FormState.DialogClosed);
			}

			catch(Exception ex)
			{
				new ErrorDialog(ex).ShowDialog();
			}
		}

		public FormState CurrentState
		{
			get
			{
				return _CurrentState;
			}
		}

		/// <summary>
		/// Always shows the form. With transfer true it starts a restart of the stored identifier
		/// on the worker. Otherwise it only marks the form as queued.
		/// </summary>
		public void ResumeUpload(bool transfer)
		{
			this.Show();
			if(transfer == true)
			{
				// A live _upload means DoWork is still running; calling RunWorkerAsync on a busy
				// BackgroundWorker would throw, so nothing is started.
				if(_upload != null)
					return;

				Data d = new Data();
				d.Identifier = this._UploadID;
				d.FileName = FilePathTextBox.Text;
				d.Restart = true;
				BackGroundProcessor.RunWorkerAsync(d);

			}
			else
			{
				this.ProcessProgressChanged(new NotificationState("QUEUED"));
			}
		}

		/// <summary>
		/// Applies the control layout for a state. Most cases also store the state, and several
		/// report a Status to ProgressChanged listeners. The status label and authentication link
		/// are reset first, so only NotStarted leaves the link usable.
		/// </summary>
		private void SetFormState(FormState State)
		{
			StatusInfoLabel.Text = "Status: ";
			AuthenticateLinkLabel.Enabled = false;

			Status s =  new Status();

			switch(State)
			{
				// A queued transfer: settings are locked, but Pause stays enabled so PauseUpload's
				// New branch can mark it paused before it starts.
				case FormState.New:
					_CurrentState = FormState.New;

					SelectFileButton.Enabled = false;
					SelectUploadServerButton.Enabled = false;
					CRCCheckBox.Enabled = false;
					ErrorRetryUpDown.Enabled = false;

					CloseButton.Enabled = true;
					PauseUploadButton.Visible = true;
					PauseUploadButton.Enabled = true;
					UploadButton.Enabled = false;
					ResumeButton.Visible = false;
					UploadProgressBar.Visible = false;

					s.State = FormState.New;
					s.Identifier = this._UploadID;
					OnProgressChanged(s);
					break;
					  
				case FormState.Initializing:
					_CurrentState = FormState.Initializing;

					SelectFileButton.Enabled = false;
					SelectUploadServerButton.Enabled = false;
					CRCCheckBox.Enabled = false;
					ErrorRetryUpDown.Enabled = false;

					CloseButton.Enabled = false;
					PauseUploadButton.Visible = true;
					PauseUploadButton.Enabled = false;
					UploadButton.Enabled = false;
					ResumeButton.Visible = false;
					UploadProgressBar.Visible = true;

					// Refreshes the error-count tooltip so counts kept from earlier attempts are
					// visible again.
					ReportError();
					break;
					  
				// Only shows the bar and reports a Resuming Status; the stored state and the
				// buttons are left as they were.
				case FormState.Resuming:
					s.State = FormState.Resuming;
					s.Identifier = this._UploadID;
					UploadProgressBar.Visible = true;

					OnProgressChanged(s);
					ReportError();
					break;

				case FormState.Completing:
					_CurrentState = FormState.Completing;

					SelectFileButton.Enabled = false;
					SelectUploadServerButton.Enabled = false;
					CRCCheckBox.Enabled = false;
					ErrorRetryUpDown.Enabled = false;

					CloseButton.Enabled = false;
					PauseUploadButton.Visible = true;
					PauseUploadButton.Enabled = false;
					UploadButton.Enabled = false;
					ResumeButton.Visible = false;
					UploadProgressBar.Visible = true;
					break;

				case FormState.Complete:
					_CurrentState = FormState.Complete;

					SelectFileButton.Enabled = false;
					SelectUploadServerButton.Enabled = false;
					CRCCheckBox.Enabled = false;
					ErrorRetryUpDown.Enabled = false;

					CloseButton.Enabled = true;
					PauseUploadButton.Visible = false;
					ResumeButton.Visible = false;
					UploadButton.Visible = false;
					UploadProgressBar.Visible = true;

					s.State = FormState.Complete;
					s.Identifier = this._UploadID;
					OnProgressChanged(s);
					break;

				case FormState.NotStarted:
					_CurrentState = FormState.NotStarted;

					SelectFileButton.Enabled = true;
					SelectUploadServerButton.Enabled = true;
					CRCCheckBox.Enabled = true;
					ErrorRetryUpDown.Enabled = true;

					PauseUploadButton.Enabled = false;
					PauseUploadButton.Visible = true;
					CloseButton.Enabled = true;
					UploadButton.Enabled = true;
					ResumeButton.Visible = false;

					UploadProgressBar.Visible = false;
					AuthenticateLinkLabel.Enabled = true;
					break;

				// Both pause kinds share one layout and are stored as Paused, but the Status
				// carries the state passed in, so listeners can tell an error pause from a user
				// pause.
				case FormState.Paused:
				case FormState.ErrorPause:
					_CurrentState = FormState.Paused;

					SelectFileButton.Enabled = false;
					SelectUploadServerButton.Enabled = false;
					CRCCheckBox.Enabled = false;
					ErrorRetryUpDown.Enabled = false;

					CloseButton.Enabled = true;

					PauseUploadButton.Enabled = false;
					PauseUploadButton.Visible = false;
					UploadButton.Enabled = false;

					ResumeButton.Visible = true;
					ResumeButton.Enabled = true;
					UploadProgressBar.Visible = true;

					s.State = State;
					s.Identifier = this._UploadID;
					OnProgressChanged(s);
					break;

				case FormState.Errored:
					_CurrentState = FormState.Errored;

					SelectFileButton.Enabled = false;
					SelectUploadServerButton.Enabled = false;
					CRCCheckBox.Enabled = false;
					ErrorRetryUpDown.Enabled = false;

					PauseUploadButton.Enabled = false;
					PauseUploadButton.Visible = false;
					UploadButton.Enabled = false;

					ResumeButton.Visible = true;
					ResumeButton.Enabled = true;

					CloseButton.Enabled = true;
					UploadProgressBar.Visible = true;

					s.State = FormState.Errored;
					s.Identifier = this._UploadID;
					OnProgressChanged(s);
					break;

				// No Status is raised here; ProcessProgressChanged calls this only when the state
				// is not already InProgress, so the controls are not reset on every report.
				case FormState.InProgress:
					_CurrentState = FormState.InProgress;

					SelectFileButton.Enabled = false;
					SelectUploadServerButton.Enabled = false;
					CRCCheckBox.Enabled = false;
					ErrorRetryUpDown.Enabled = false;

					CloseButton.Enabled = true;
					PauseUploadButton.Visible = true;
					PauseUploadButton.Enabled = true;
					UploadButton.Enabled = false;
					ResumeButton.Visible = false;
					UploadProgressBar.Visible = true;
					break;

				// Only notifies listeners; controls are not touched because the form is closing.
				case FormState.DialogClosed:
					s.State = FormState.DialogClosed;
					s.Identifier = this._UploadID;
					OnProgressChanged(s);
					break;
			}
		}

		/// <summary>
		/// Requires a server and a file, then locks the upload button and queues a new upload on
		/// the worker with the chosen settings.
		/// </summary>
		private void UploadButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(UploadURLTextBox.Text.Trim().Length == 0)
				{
					UIFunctions.ShowMessage("Please select the server to transfer to.");
					return;
				}

				if(FilePathTextBox.Text.Trim().Length == 0)
				{
				    UIFunctions.ShowMessage("Please select the file to transfer.");
					return;
				}

				this.Text = "Transfer " + this.GetFileName(FileToUploadDialog.FileName);

				// The trimmed URL is handed to StateMachine.AddServer before the transfer starts.
				StateMachine.AddServer(UploadURLTextBox.Text.Trim());

				UploadProgressBar.Value = 0;
				PauseUploadButton.Enabled = true;

				UploadButton.Enabled = false;	

				UploadIDLabel.Text = "Transfer Queued";
				
				Data d = new Data();
				
				d.FileName = FilePathTextBox.Text;
				// The thread count is fixed here and is not exposed in the form.
				d.NumOfThreads = 4;
				d.NumOfRetries = (int)this.ErrorRetryUpDown.Value;
				d.CRCCheck = this.CRCCheckBox.Checked;
				d.Url = UploadURLTextBox.Text;
				// Empty for a form built without an upload identifier.
				d.Identifier = this._UploadID;
				d.Credentials = this._Credentials;
				
				BackGroundProcessor.RunWorkerAsync(d);
			}

			catch(Exception ex)
			{
				new ErrorDialog(ex).ShowDialog();
			}
		}

		#region ReportErrors
		/// <summary>
		/// Authentication, server-not-found and clock-skew failures all return to NotStarted, which
		/// unlocks the settings and the authentication link so the user can change them and retry.
		/// </summary>
		private void UpdateBadAuthentication()
		{
			try
			{
				this.UploadIDLabel.Text = "Could not authenticate with your credentials. Please select different authentication credentials and try again.";
				this.SetFormState(FormState.NotStarted);
			}

			catch(Exception ex)
			{
				new ErrorDialog(ex).ShowDialog();
			}			
		}

		private void UpdateServerNotFound()
		{
			try
			{
				this.UploadIDLabel.Text = "Could not find server. Please ensure the server is online and is running Blade Transfer Services.";
				this.SetFormState(FormState.NotStarted);
			}

			catch(Exception ex)
			{
				new ErrorDialog(ex).ShowDialog();
			}
		}

		private void WSETimeSyncIssue()
		{
			try
			{
				this.UploadIDLabel.Text = "The time on the Server and the Client are too far out of sync to sucsessfully initiate a secure transfer. Please ensure that your computer's clock is set accurately.";
				this.SetFormState(FormState.NotStarted);
			}

			catch(Exception ex)
			{
				new ErrorDialog(ex).ShowDialog();
			}
		}

		/// <summary>
		/// The transfer still ends in Complete, with no automatic restart, once the user has been
		/// told that the integrity check failed.
		/// </summary>
		private void CRCFailure()
		{
			try
			{
                UIFunctions.ShowMessage("The transfer completed but the file integrity check has failed.  Please reupload the file.");
				this.SetFormState(FormState.Complete);
			}

			catch(Exception ex)
			{
				new ErrorDialog(ex).ShowDialog();
			}
		}

		/// <summary>
		/// A failure during initialization goes back to NotStarted so settings can be changed; a
		/// later failure becomes an error pause with Resume offered.
		/// </summary>
		private void ServerError(string message)
		{
			try
			{
				this.UploadIDLabel.Text = message;

				if(this._CurrentState == FormState.Initializing)
				{
					this.SetFormState(FormState.NotStarted);
				}
				else
				{
					this.SetFormState(FormState.ErrorPause);
				}
			}

			catch(Exception ex)
			{
				new ErrorDialog(ex).ShowDialog();
			}
		}

		private void IOError(string message)
		{
			this.IOError(message, false);
		}

		/// <summary>
		/// When IsResume is true the form is first moved to ErrorPause, which stores Paused, so the
		/// Initializing test below also ends in ErrorPause.
		/// </summary>
		private void IOError(string message, bool IsResume)
		{
			try
			{
				this.UploadIDLabel.Text = message;

				if(IsResume)
				{
					this.SetFormState(FormState.ErrorPause);
				}

				if(this._CurrentState == FormState.Initializing)
				{
					this.SetFormState(FormState.NotStarted);
				}
				else
				{
					this.SetFormState(FormState.ErrorPause);
				}
			}

			catch(Exception ex)
			{
				new ErrorDialog(ex).ShowDialog();
			}
		}
		#endregion

		#region Utility Functions
		/// <summary>
		/// Estimates time left from the rate since the previous call and returns it as text.
		/// Example: the first call with 1000 of 11000 bytes only records the baseline and returns
		/// Calculating.... A call 2 s later at 3000 bytes gives 2 s per 2000 bytes, so 8000 bytes
		/// left take 8 s, "8 seconds". If the next call comes 4 s later at 5000 bytes, 4 s is
		/// averaged with 2 s to 3 s, and 6000 bytes left take 9 s.
		/// </summary>
		private string GetTimeLeft(long totalBytes, long completedBytes)
		{
			// No bytes, no baseline, or no progress since the baseline gives no usable rate, so
			// the window restarts here; this also keeps the division below from being by zero.
			if(completedBytes == 0 || _startByte < 0 || (completedBytes - _startByte) <= 0)
			{
				_startByte = completedBytes;
				_startTime = System.DateTime.Now;
				_lastTimeToDate = TimeSpan.MinValue;
				return "Calculating...";
			}
			
			if(totalBytes == completedBytes)
			{
				// Transfer complete
				return "Completed";
			}

			// Calculate the amount of time that has passed since last update.
			TimeSpan ts = DateTime.Now.Subtract(_startTime);

			// Averaging with the previous span damps jumps between reports; a zero span reuses the
			// previous span.
			if(_lastTimeToDate != TimeSpan.MinValue)
			{
				if(ts.TotalSeconds == 0)
					ts = _lastTimeToDate;
				else
					ts = new TimeSpan((ts + this._lastTimeToDate).Ticks/2);
			}

			// Stored before the division so the next call can average against it.
			_lastTimeToDate = ts;
			
			// Calc Seconds Rate
			double ticksPerByte = (double) ts.Ticks / (completedBytes - _startByte);
			
			// Calculate times remaining based on rate.
			TimeSpan timeRemaining = new TimeSpan((long) (ticksPerByte * (totalBytes - completedBytes)));
			
			//Building String
			string tr;
			
			// An hour or more is shown as whole hours plus the minutes part, e.g. 1 h 25 m gives
			// "1 hour 25 minutes".
			if(timeRemaining.TotalHours >= 1)
			{
				//Showing Hours:Min format
				if(timeRemaining.TotalHours >= 2)
					tr = ((int)timeRemaining.TotalHours).ToString() + " hours ";
				else
					tr = ((int)timeRemaining.TotalHours).ToString() + " hour ";
				
				if(timeRemaining.Minutes > 1)
					tr = tr + timeRemaining.Minutes.ToString() + " minutes";
				else
					tr = tr + timeRemaining.Minutes.ToString() + " minute";
			}
			else if(timeRemaining.Minutes >= 1)
			{
				// Min:seconds format
				if(timeRemaining.Minutes == 1)
					tr = timeRemaining.Minutes.ToString() + " minute";
				else
					tr = timeRemaining.Minutes.ToString() + " minutes";
					
				// Seconds are added only under ten minutes, e.g. 125 s gives "2 minutes 5
				// seconds", while 12 m 30 s gives "12 minutes".
				if(timeRemaining.Minutes < 10)
				{
					if(timeRemaining.Seconds == 1)
						tr = tr + " " + timeRemaining.Seconds.ToString() + " second";
					else
						tr = tr + " " + timeRemaining.Seconds.ToString() + " seconds";
				}
			}
			else
			{
				// seconds format
				if(timeRemaining.TotalSeconds == 1)
					tr = Convert.ToInt64(timeRemaining.TotalSeconds).ToString() + " second";
				else
					tr = Convert.ToInt64(timeRemaining.TotalSeconds).ToString() + " seconds";
			}
			
			// The next estimate measures from this call's byte count and time.
			_startByte = completedBytes;
			_startTime = System.DateTime.Now;

			return tr;
		}
		
		/// <summary>
		/// Example: 512 gives "512 Bytes", 1536 gives "1.50 KB", and 1048576 is 1024 KB, which
		/// reaches the 1000 KB limit and gives "1.00 MB".
		/// </summary>
		private string FormatFileSize(long FileSize)
		{
			if(FileSize == 0)
			{
				return "0 Bytes";
			}
			
			if(FileSize < 1024)
			{
				return FileSize.ToString("#") + " Bytes";
			}
			
			double kiloBytes = (double)FileSize/1024;
			
			if(kiloBytes < 1000)
			{
				return kiloBytes.ToString("#.00") + " KB";
			}

			return (kiloBytes/1024).ToString("#.00") + " MB";
		}

		/// <summary>
		/// The dialog opens in the user's documents folder; only a confirmed choice replaces the
		/// path and the window title.
		/// </summary>
		private void SelectFileButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				FileToUploadDialog.FileName = "";
				FileToUploadDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				DialogResult res = FileToUploadDialog.ShowDialog();
			
				if(res != DialogResult.Cancel)
				{
					FilePathTextBox.Text = FileToUploadDialog.FileName;
					this.Text = "Transfer " + new FileInfo(FileToUploadDialog.FileName).Name;
				}
			}

			catch(Exception ex)
			{
				new ErrorDialog(ex).ShowDialog();
			}
		}

		/// <summary>
		/// The server address is taken from SelectServerDialog only when that dialog is not
		/// cancelled.
		/// </summary>
		private void SelectUploadServerButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				SelectServerDialog dialog = new SelectServerDialog();
				DialogResult res = dialog.ShowDialog();

				if(res != DialogResult.Cancel)
				{
					this.UploadURLTextBox.Text = dialog.ServerAddress;
				}
			}

			catch(Exception ex)
			{
				new ErrorDialog(ex).ShowDialog();
			}
		}
		#endregion

		private void PauseUploadButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				PauseUpload();
			}

			catch(Exception ex)
			{
				new ErrorDialog(ex).ShowDialog();
			}
		}

		/// <summary>
		/// Only InProgress and New act; in any other state the call does nothing. Pausing a queued
		/// transfer marks it paused locally without contacting a client.
		/// </summary>
		public void PauseUpload()
		{
			switch(CurrentState)
			{
				case FormState.InProgress:
					// The worker thread's finally block also clears _upload, so the client is read
					// once. The worker disposes it when its run ends: disposing it here as well
					// closed the file under the worker's own Dispose.
					UploadClient upload = _upload;
					if(upload != null)
					{
						upload.PauseUpload();
						_upload = null;
					}
					break;

				case FormState.New:
					this.ProcessProgressChanged(new JalviBex.Upload.NotificationState("PAUSED"));
					break;
			}
		}

		public string UploadID
		{
			get
			{
				return this._UploadID;
			}
		}

		#region Events

		/// <summary>
		/// No worker is started here; the Resuming Status goes to ProgressChanged listeners, and
		/// ResumeUpload(true) is what runs a restart.
		/// </summary>
		private void ResumeButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				SetFormState(FormState.Resuming);
			}

			catch(Exception ex)
			{
				new ErrorDialog(ex).ShowDialog();
			}
		}

		/// <summary>
		/// Credentials chosen here are kept for the next upload; cancelling the dialog clears any
		/// earlier choice.
		/// </summary>
		private void AuthenticateLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			try
			{
			    this.UploadIDLabel.Text = "Not Started";
				AuthenticateDialog dlg = new AuthenticateDialog();
				dlg.ServerAddress = UploadURLTextBox.Text;
				DialogResult result = dlg.ShowDialog();
				if(result == DialogResult.OK)
				{
					_Credentials = dlg.Credentials;
				}
				else
				{
					_Credentials = null;
				}
			}

			catch(Exception ex)
			{
				new ErrorDialog(ex).ShowDialog();
			}
		}

		private void CloseButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.Close();
			}

			catch(Exception ex)
			{
				new ErrorDialog(ex).ShowDialog();
			}
		}
		#endregion

		private string GetFileName(string filePath)
		{
			FileInfo fileInfo = new FileInfo(filePath);
			return fileInfo.Name;
		}

		/// <summary>
		/// Raised on the calling thread; SetFormState is its only caller in this file.
		/// </summary>
		protected void OnProgressChanged(Status status) 
		{
			if (ProgressChanged != null)
			{
				ProgressChanged(this, new ProgressChangedEventArgs(0, status));
			}
		}

		/// <summary>
		/// Attached to the UploadClient inside DoWork; ReportProgress passes the state to
		/// BackGroundProcessor_ProgressChanged through the worker, so controls are updated there
		/// and not in this handler.
		/// </summary>
		private void _upload_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			BackGroundProcessor.ReportProgress(e.ProgressPercentage, e.UserState);
		}

		/// <summary>
		/// UserState must be a NotificationState, or the cast fails and an ErrorDialog is shown.
		/// </summary>
		private void BackGroundProcessor_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			try
			{
				this.ProcessProgressChanged((NotificationState) e.UserState);
			}
			catch(Exception ex)
			{
				new ErrorDialog(ex).ShowDialog();
			}
		}

		/// <summary>
		/// Maps the client's state strings onto labels and form states; unknown strings are
		/// ignored.
		/// </summary>
		private void ProcessProgressChanged(NotificationState state)
		{
			switch(state.State)
			{
				case "INITIALISING":
					UploadIDLabel.Text = "Initializing transfer.";
					SetFormState(FormState.Initializing);
					break;

				case "QUEUED":
					UploadIDLabel.Text = "Transfer Queued";
					SetFormState(FormState.New);
					break;

				case "PROCESSING":
					UploadIDLabel.Text = "In Progress...";

					if(state.TotalBytes > 0)
					{
						// Decimal keeps the fraction before scaling, e.g. 250 of 1000 bytes gives
						// 25, and the result is then clamped to the bar's range so Value cannot
						// throw.
						int percent = (int)(100 * ((decimal)state.CompletedBytes / (decimal)state.TotalBytes));
												
						// catch the out of bounds exceptions
						if (percent > UploadProgressBar.Maximum)
							percent = UploadProgressBar.Maximum;
												
						if (percent < UploadProgressBar.Minimum)
							percent = UploadProgressBar.Minimum;

						UploadProgressBar.Value = percent;
					}
					else
					{
						this.UploadProgressBar.Value = 0;
					}

					UploadedLabel.Text =
						String.Format("Transfered {0} of {1}. Time remaining: {2}",
						FormatFileSize(state.CompletedBytes),
						FormatFileSize(state.TotalBytes),
						GetTimeLeft(state.TotalBytes, state.CompletedBytes) + ".");
	
					if(CurrentState != FormState.InProgress)
						SetFormState(FormState.InProgress);
												
					break;

				case "PAUSED":
					UploadIDLabel.Text = "Transfer Paused";
					SetFormState(FormState.Paused);

					break;

				// ERROR only counts and refreshes the tooltip; the form state is unchanged.
				case "ERROR":
					_errorCount++;
					this.ReportError();
					break;

				// The form stays in its current state while the text says the transfer will
				// continue once connectivity returns.
				case "ERRORPAUSE":
					_errorCount++;
					this.ReportError();
					UploadIDLabel.Text = "Transfer is paused temporarily due to connectivity errors. " +
						"Transfer will resume automatically when connectivity is restored.";
					break;

				// Once the permitted error count is exceeded the form goes to Errored, which
				// offers Resume.
				case "MAXERROR":
					_errorCount++;
					this.ReportError();
					UploadIDLabel.Text = "Transfer has exceeded number of permitted errors.";
					SetFormState(FormState.Errored);
					break;

				// Bytes are shown as total of total, because the transfer is finalising.
				case "COMPLETING":
					UploadIDLabel.Text = "Finalising Transfer";
					UploadProgressBar.Value = UploadProgressBar.Maximum;
					UploadedLabel.Text = string.Format("Transfered {0} of {1}.",
						FormatFileSize(state.TotalBytes),
						FormatFileSize(state.TotalBytes));
					this.Text = "Finalising Transfer " + GetFileName(FilePathTextBox.Text);

					SetFormState(FormState.Completing);
					break;

				case "COMPLETED":
					UploadIDLabel.Text = "Transfer Completed";
					UploadProgressBar.Value = UploadProgressBar.Maximum;

					SetFormState(FormState.Complete);
					// Cleared after SetFormState, so the Complete Status sent to listeners still
					// carries the finished identifier.
					_UploadID = "";

					UploadedLabel.Text = string.Format("Transfered {0} of {1}.",
						FormatFileSize(state.TotalBytes),
						FormatFileSize(state.TotalBytes));
					this.Text = "Transfer Completed " + GetFileName(FilePathTextBox.Text);
					break;
			}
		}

		/// <summary>
		/// Builds the balloon tooltip on the progress bar; the integrity-failure line appears only
		/// after at least one such restart.
		/// </summary>
		private void ReportError()
		{
			string s = "Number of transmission errors: " + _errorCount.ToString();

			if(this._CRCFailureCount > 0)
			{
				s = s + "\nNumber of restarts due to file integrity check failure: " + _CRCFailureCount.ToString();
			}
			this.toolTip2.SetToolTip(this.UploadProgressBar, s);
		}

		/// <summary>
		/// Runs on a worker thread. It creates and disposes the UploadClient and rethrows failures
		/// as the types RunWorkerCompleted sorts on. e.Result is true for a new upload and false
		/// for a restart.
		/// </summary>
		private void BackGroundProcessor_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			try
			{
				// The client is assigned to the shared field so the UI thread can pause it while
				// this block runs.
				using(_upload = new UploadClient())
				{
					_upload.ProgressChanged += new ProgressChangedEventHandler(_upload_ProgressChanged);

					Data d = (Data) e.Argument;

					CompleteState cs = CompleteState.Success;

					if(!d.Restart)
					{
						_upload.InitialiseUpload(d.Identifier, d.Url, d.FileName, d.NumOfThreads, d.NumOfRetries, d.CRCCheck, d.Credentials, DateTime.Now);
						// Marks a new upload, so that on success RunWorkerCompleted sets the form
						// to queued.
						e.Result = true;
					}
					else
					{
						//if the file is being restarted, then set the restart processing flag
						e.Result = false;

						cs = _upload.RestartUpload(d.Identifier);
					}

					// cs only changes on the restart path, so these two throws follow a
					// RestartUpload result.
					if(cs == CompleteState.CRCFailure)
					{
						throw new CRCFailureException("A CRC failure occurred when verifying the file.");
					}
					else if(cs == CompleteState.Failure)
					{
						throw new ApplicationException("An unknown failure occurred transferring the file.");
					}
				}
			}
			catch(System.IO.IOException ioex)
			{
				// File access failures are worded differently for a new upload and a restart, and
				// become different exception types so RunWorkerCompleted can choose between
				// NotStarted and ErrorPause.
				if(((Data) e.Argument).Restart == false)
				{
					string fileName = new FileInfo(((Data) e.Argument).FileName).Name;
					throw new UnableToAccessFileException("Unable to access file " + fileName +
						". Please check that the file exists and is not in use by another program."
						, ioex);
				}
				else
				{
					throw new UnableToAccessFileOnResumeException(
						"Unable to resume the upload as Blade Transfer Services cannot access the file you are trying to upload." +
						" Please check the that the file exists and is not in use by another program.", ioex);
				}
			}
			catch(UnauthorizedAccessException uaex)
			{
				string fileName = new FileInfo(((Data) e.Argument).FileName).Name;
				throw new UnableToAccessFileException("Unable to access file " + fileName +
					". Please check that you have the required permissions to use this file."
					, uaex);
			}
			catch(InvalidOperationException)
			{
				// The client's InvalidOperationException is reported as an unreachable or busy
				// server.
				throw new ServerMessageException("The web server could not be reached or is too busy to accept client connections. Please check your network connectivity and try again.");
			}
			catch(ResponseProcessingException)
			{
				// A ResponseProcessingException is reported as a client and server clock mismatch.
				throw new WSETimeSyncException();
			}
			catch(Exception ex)
			{
				// Any other exception reaches RunWorkerCompleted through e.Error.
				throw ex;
			}

			finally
			{
				// Runs on every exit from DoWork, so ResumeUpload can start a new run after this
				// one has ended.
				this._upload = null;
			}
		}

		/// <summary>
		/// Handles the end of DoWork on the UI side. The type tests run in order and the first
		/// match wins, with ApplicationException tested after the specific types. An error type not
		/// listed is rethrown, lands in the outer catch, and resets the form to NotStarted.
		/// </summary>
		private void BackGroundProcessor_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			try
			{

				if(e.Error != null)
				{
					if(e.Error is ServerNotFoundException)
					{
						UpdateServerNotFound();
					}
					else if(e.Error is BadAuthenticationException)
					{
						UpdateBadAuthentication();
					}
					else if(e.Error is CRCFailureException)
					{
						// A zero or positive retry count ends with the failure message. A negative
						// count, which the retry tooltip describes as retrying without limit,
						// resets the upload and restarts it.
						if(this.ErrorRetryUpDown.Value >= 0)
						{
							this.CRCFailure();
						}
						else
						{
							_CRCFailureCount++;
							this.ReportError();
							using(UploadClient client = new UploadClient())
							{
								// A throwaway client resets the server-side upload before
								// ResumeUpload(true) runs a restart on the now idle worker.
								client.ResetUpload(this._UploadID);
							}
							ResumeUpload(true);
						}
					}
					else if(e.Error is WSETimeSyncException)
					{
						WSETimeSyncIssue();
					}
					else if(e.Error is ServerMessageException)
					{
						ServerError(e.Error.Message);
					}
					else if(e.Error is UnableToAccessFileException)
					{
						IOError(e.Error.Message);
					}
					else if(e.Error is UnableToAccessFileOnResumeException)
					{
						IOError(e.Error.Message, true);
					}
					else if(e.Error is ApplicationException)
					{
						// A restart that failed, such as one on a file whose size has changed.
						IOError(e.Error.Message, true);
					}
					else
					{
						//Throw as a BTSC ApplicationException.
						throw new ApplicationException("An error has occurred while transferring file.", e.Error);
					}
				}
				else
				{
					// A completed restart does nothing here; its final state comes from the
					// progress reports.
					bool newUpload = (bool) e.Result;
					if(newUpload)
					{
						this.ProcessProgressChanged(new NotificationState("QUEUED"));
					}
				}
			}
			catch(Exception ex)
			{
				// Any failure while handling the result is shown, and the form returns to
				// NotStarted so a new upload can begin.
				new ErrorDialog(ex).ShowDialog();
				UploadIDLabel.Text = "An error has occurred while transferring file.";
				SetFormState(FormState.NotStarted);
			}
		}

		private void Default_Load(object sender, EventArgs e)
		{
		}
		#region "Windows Form Designer generated code"

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposes designer components such as the tooltips and timer before the base form is
			// disposed.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Designer-built layout. The retry box and its label are hidden, so the retry count stays
		/// at its designer value unless the five-argument constructor sets it.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Default));
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.FilePathTextBox = new System.Windows.Forms.TextBox();
			this.SelectFileButton = new System.Windows.Forms.Button();
			this.UploadURLTextBox = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.SelectUploadServerButton = new System.Windows.Forms.Button();
			this.UploadButton = new System.Windows.Forms.Button();
			this.UploadProgressBar = new System.Windows.Forms.ProgressBar();
			this.StatusInfoLabel = new System.Windows.Forms.Label();
			this.UploadIDLabel = new System.Windows.Forms.Label();
			this.FileToUploadDialog = new System.Windows.Forms.OpenFileDialog();
			this.PauseUploadButton = new System.Windows.Forms.Button();
			this.ResumeButton = new System.Windows.Forms.Button();
			this.AuthenticationInfoLabel = new System.Windows.Forms.Label();
			this.AuthenticateLinkLabel = new System.Windows.Forms.LinkLabel();
			this.CloseButton = new System.Windows.Forms.Button();
			this.UploadedLabel = new System.Windows.Forms.Label();
			this.BackGroundProcessor = new System.ComponentModel.BackgroundWorker();
			this.ErrorRetryUpDown = new System.Windows.Forms.NumericUpDown();
			this.label4 = new System.Windows.Forms.Label();
			this.CRCCheckBox = new System.Windows.Forms.CheckBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.RefreshTimer = new System.Windows.Forms.Timer(this.components);
			this.toolTip2 = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this.ErrorRetryUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(13, 14);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(90, 17);
			this.label1.TabIndex = 0;
			this.label1.Text = "Upload File";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.BackColor = System.Drawing.Color.Transparent;
			this.label2.Location = new System.Drawing.Point(13, 43);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(77, 17);
			this.label2.TabIndex = 1;
			this.label2.Text = "Select File";
			// 
			// FilePathTextBox
			// 
			this.FilePathTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
			this.FilePathTextBox.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.FilePathTextBox.Location = new System.Drawing.Point(111, 42);
			this.FilePathTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.FilePathTextBox.Name = "FilePathTextBox";
			this.FilePathTextBox.ReadOnly = true;
			this.FilePathTextBox.Size = new System.Drawing.Size(393, 23);
			this.FilePathTextBox.TabIndex = 2;
			this.FilePathTextBox.TabStop = false;
			// 
			// SelectFileButton
			// 
			this.SelectFileButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.SelectFileButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
			this.SelectFileButton.Location = new System.Drawing.Point(509, 42);
			this.SelectFileButton.Margin = new System.Windows.Forms.Padding(4);
			this.SelectFileButton.Name = "SelectFileButton";
			this.SelectFileButton.Size = new System.Drawing.Size(100, 27);
			this.SelectFileButton.TabIndex = 3;
			this.SelectFileButton.Text = "Select...";
			this.SelectFileButton.UseVisualStyleBackColor = false;
			this.SelectFileButton.Click += new System.EventHandler(this.SelectFileButton_Click);
			// 
			// UploadURLTextBox
			// 
			this.UploadURLTextBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
			this.UploadURLTextBox.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.UploadURLTextBox.Location = new System.Drawing.Point(111, 74);
			this.UploadURLTextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.UploadURLTextBox.Name = "UploadURLTextBox";
			this.UploadURLTextBox.ReadOnly = true;
			this.UploadURLTextBox.Size = new System.Drawing.Size(393, 23);
			this.UploadURLTextBox.TabIndex = 5;
			this.UploadURLTextBox.TabStop = false;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.BackColor = System.Drawing.Color.Transparent;
			this.label3.Location = new System.Drawing.Point(13, 76);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(90, 17);
			this.label3.TabIndex = 4;
			this.label3.Text = "Transfer To";
			// 
			// SelectUploadServerButton
			// 
			this.SelectUploadServerButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.SelectUploadServerButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
			this.SelectUploadServerButton.Location = new System.Drawing.Point(509, 71);
			this.SelectUploadServerButton.Margin = new System.Windows.Forms.Padding(4);
			this.SelectUploadServerButton.Name = "SelectUploadServerButton";
			this.SelectUploadServerButton.Size = new System.Drawing.Size(100, 27);
			this.SelectUploadServerButton.TabIndex = 6;
			this.SelectUploadServerButton.Text = "Select...";
			this.SelectUploadServerButton.UseVisualStyleBackColor = false;
			this.SelectUploadServerButton.Click += new System.EventHandler(this.SelectUploadServerButton_Click);
			// 
			// UploadButton
			// 
			this.UploadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.UploadButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
			this.UploadButton.Location = new System.Drawing.Point(273, 293);
			this.UploadButton.Margin = new System.Windows.Forms.Padding(4);
			this.UploadButton.Name = "UploadButton";
			this.UploadButton.Size = new System.Drawing.Size(100, 27);
			this.UploadButton.TabIndex = 7;
			this.UploadButton.Text = "&Upload";
			this.UploadButton.UseVisualStyleBackColor = false;
			this.UploadButton.Click += new System.EventHandler(this.UploadButton_Click);
			// 
			// UploadProgressBar
			// 
			this.UploadProgressBar.Location = new System.Drawing.Point(16, 167);
			this.UploadProgressBar.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.UploadProgressBar.Name = "UploadProgressBar";
			this.UploadProgressBar.Size = new System.Drawing.Size(582, 23);
			this.UploadProgressBar.TabIndex = 8;
			this.UploadProgressBar.Visible = false;
			// 
			// StatusInfoLabel
			// 
			this.StatusInfoLabel.BackColor = System.Drawing.Color.Transparent;
			this.StatusInfoLabel.Location = new System.Drawing.Point(16, 226);
			this.StatusInfoLabel.Name = "StatusInfoLabel";
			this.StatusInfoLabel.Size = new System.Drawing.Size(81, 20);
			this.StatusInfoLabel.TabIndex = 9;
			this.StatusInfoLabel.Text = "Status:";
			// 
			// UploadIDLabel
			// 
			this.UploadIDLabel.Location = new System.Drawing.Point(71, 226);
			this.UploadIDLabel.Name = "UploadIDLabel";
			this.UploadIDLabel.Size = new System.Drawing.Size(527, 62);
			this.UploadIDLabel.TabIndex = 10;
			this.UploadIDLabel.Text = "Not started";
			// 
			// FileToUploadDialog
			// 
			this.FileToUploadDialog.FileName = "openFileDialog1";
			// 
			// PauseUploadButton
			// 
			this.PauseUploadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.PauseUploadButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
			this.PauseUploadButton.Enabled = false;
			this.PauseUploadButton.Location = new System.Drawing.Point(391, 293);
			this.PauseUploadButton.Margin = new System.Windows.Forms.Padding(4);
			this.PauseUploadButton.Name = "PauseUploadButton";
			this.PauseUploadButton.Size = new System.Drawing.Size(100, 27);
			this.PauseUploadButton.TabIndex = 11;
			this.PauseUploadButton.Text = "&Pause";
			this.PauseUploadButton.UseVisualStyleBackColor = false;
			this.PauseUploadButton.Click += new System.EventHandler(this.PauseUploadButton_Click);
			// 
			// ResumeButton
			// 
			this.ResumeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ResumeButton.Enabled = false;
			this.ResumeButton.Location = new System.Drawing.Point(391, 293);
			this.ResumeButton.Margin = new System.Windows.Forms.Padding(4);
			this.ResumeButton.Name = "ResumeButton";
			this.ResumeButton.Size = new System.Drawing.Size(100, 27);
			this.ResumeButton.TabIndex = 13;
			this.ResumeButton.Text = "&Resume";
			this.ResumeButton.UseVisualStyleBackColor = false;
			this.ResumeButton.Visible = false;
			this.ResumeButton.Click += new System.EventHandler(this.ResumeButton_Click);
			// 
			// AuthenticationInfoLabel
			// 
			this.AuthenticationInfoLabel.AutoSize = true;
			this.AuthenticationInfoLabel.Location = new System.Drawing.Point(16, 103);
			this.AuthenticationInfoLabel.Name = "AuthenticationInfoLabel";
			this.AuthenticationInfoLabel.Size = new System.Drawing.Size(325, 17);
			this.AuthenticationInfoLabel.TabIndex = 14;
			this.AuthenticationInfoLabel.Text = "If your server requires authentication please ";
			// 
			// AuthenticateLinkLabel
			// 
			this.AuthenticateLinkLabel.AutoSize = true;
			this.AuthenticateLinkLabel.Location = new System.Drawing.Point(340, 103);
			this.AuthenticateLinkLabel.Name = "AuthenticateLinkLabel";
			this.AuthenticateLinkLabel.Size = new System.Drawing.Size(77, 17);
			this.AuthenticateLinkLabel.TabIndex = 15;
			this.AuthenticateLinkLabel.TabStop = true;
			this.AuthenticateLinkLabel.Text = "click here.";
			this.AuthenticateLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.AuthenticateLinkLabel_LinkClicked);
			// 
			// CloseButton
			// 
			this.CloseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.CloseButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
			this.CloseButton.Location = new System.Drawing.Point(509, 293);
			this.CloseButton.Margin = new System.Windows.Forms.Padding(4);
			this.CloseButton.Name = "CloseButton";
			this.CloseButton.Size = new System.Drawing.Size(100, 27);
			this.CloseButton.TabIndex = 18;
			this.CloseButton.Text = "&Close";
			this.CloseButton.UseVisualStyleBackColor = false;
			this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
			// 
			// UploadedLabel
			// 
			this.UploadedLabel.Location = new System.Drawing.Point(16, 199);
			this.UploadedLabel.Name = "UploadedLabel";
			this.UploadedLabel.Size = new System.Drawing.Size(500, 21);
			this.UploadedLabel.TabIndex = 20;
			// 
			// BackGroundProcessor
			// 
			this.BackGroundProcessor.WorkerReportsProgress = true;
			// 
			// ErrorRetryUpDown
			// 
			this.ErrorRetryUpDown.Location = new System.Drawing.Point(445, 130);
			this.ErrorRetryUpDown.Margin = new System.Windows.Forms.Padding(4);
			this.ErrorRetryUpDown.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
			this.ErrorRetryUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
			this.ErrorRetryUpDown.Name = "ErrorRetryUpDown";
			this.ErrorRetryUpDown.Size = new System.Drawing.Size(59, 23);
			this.ErrorRetryUpDown.TabIndex = 21;
			this.toolTip1.SetToolTip(this.ErrorRetryUpDown, "The number of times the transfer will be reattempted when an error occurs.  If -1" +
					" then the transfer will be reattempted indefinately.");
			this.ErrorRetryUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            -2147483648});
			this.ErrorRetryUpDown.Visible = false;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.BackColor = System.Drawing.Color.Transparent;
			this.label4.Location = new System.Drawing.Point(348, 133);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(94, 17);
			this.label4.TabIndex = 22;
			this.label4.Text = "Retry Count";
			this.label4.Visible = false;
			// 
			// CRCCheckBox
			// 
			this.CRCCheckBox.AutoSize = true;
			this.CRCCheckBox.Location = new System.Drawing.Point(20, 130);
			this.CRCCheckBox.Margin = new System.Windows.Forms.Padding(4);
			this.CRCCheckBox.Name = "CRCCheckBox";
			this.CRCCheckBox.Size = new System.Drawing.Size(285, 21);
			this.CRCCheckBox.TabIndex = 23;
			this.CRCCheckBox.Text = "Do file integrity check on completion";
			this.toolTip1.SetToolTip(this.CRCCheckBox, "If checked then a CRC file integrity check is performed at the completion of the " +
					"upload. The transfer will be automatically restarted if the integrity check fail" +
					"s.\r\n");
			this.CRCCheckBox.UseVisualStyleBackColor = true;
			// 
			// RefreshTimer
			// 
			this.RefreshTimer.Interval = 30000;
			// 
			// toolTip2
			// 
			this.toolTip2.IsBalloon = true;
			// 
			// Default
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
			this.ClientSize = new System.Drawing.Size(617, 331);
			this.Controls.Add(this.CRCCheckBox);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.ErrorRetryUpDown);
			this.Controls.Add(this.UploadedLabel);
			this.Controls.Add(this.AuthenticateLinkLabel);
			this.Controls.Add(this.AuthenticationInfoLabel);
			this.Controls.Add(this.UploadIDLabel);
			this.Controls.Add(this.StatusInfoLabel);
			this.Controls.Add(this.UploadProgressBar);
			this.Controls.Add(this.SelectUploadServerButton);
			this.Controls.Add(this.UploadURLTextBox);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.SelectFileButton);
			this.Controls.Add(this.FilePathTextBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.CloseButton);
			this.Controls.Add(this.UploadButton);
			this.Controls.Add(this.PauseUploadButton);
			this.Controls.Add(this.ResumeButton);
			this.Font = new System.Drawing.Font("Verdana", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.MaximizeBox = false;
			this.MinimumSize = new System.Drawing.Size(623, 369);
			this.Name = "Default";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Blade Transfer Services Client";
			this.Load += new System.EventHandler(this.Default_Load);
			((System.ComponentModel.ISupportInitialize)(this.ErrorRetryUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

	}
}
