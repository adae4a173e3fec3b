/*
 * Binds a grid to the Uploads table of a given data set and turns its button cells and the Delete
 * key into events for the host. The Display and Width properties only change column visibility and
 * width, and AutoSizeGrid is meant to run once data is bound. A click on a button cell is mapped
 * by column index to a RowActionType and handed to UploadRowAction subscribers with the typed row.
 * The Delete key offers each selected row to RowDeleting before deleting it from the table.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace JalviBex
{
	/// <summary>
	/// Grid of the uploads in one UploadListDataSet. Its Resume, Pause and Delete cells raise
	/// UploadRowAction for their row; the Delete key, allowed where the Delete column shows,
	/// raises RowDeleting first and deletes the rows that it does not cancel.
	/// </summary>
	public class UploadListUserControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Shown code always passes this control as Sender.
		/// </summary>
		public delegate void UploadRowActionEventHandler(object Sender, UploadRowActionEventArgs e);

		/// <summary>
		/// Carries the typed row and the chosen action; both are fixed at construction.
		/// </summary>
		public class UploadRowActionEventArgs : EventArgs
		{
			private UploadListDataSet.UploadsRow _UploadRow;
			private RowActionType _RowActionSelected;

			public UploadRowActionEventArgs(UploadListDataSet.UploadsRow UploadRow, RowActionType RowActionSelected)
			{
				_UploadRow = UploadRow;
				_RowActionSelected = RowActionSelected;
			}

			public UploadListDataSet.UploadsRow UploadRow
			{
				get { return _UploadRow; }
			}

			public RowActionType RowActionSelected
			{
				get { return _RowActionSelected; }
			}
		}

		/// <summary>
		/// With no subscriber, button clicks are ignored.
		/// </summary>
		public event UploadRowActionEventHandler UploadRowAction;
		/// <summary>
		/// Reuses the grid's cancel-args type so a handler sets Cancel to keep a row.
		/// </summary>
		public event DataGridViewRowCancelEventHandler RowDeleting;

		private System.Windows.Forms.DataGridView UploadsGridView;
		private System.Windows.Forms.DataGridViewTextBoxColumn FileNameColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn StatusColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn StartTimeColumn;
		private System.Windows.Forms.DataGridViewTextBoxColumn CompletionTimeColumn;
		private System.Windows.Forms.DataGridViewButtonColumn ResumeColumn;
		private System.Windows.Forms.DataGridViewButtonColumn PauseColumn;
		private System.Windows.Forms.DataGridViewButtonColumn DeleteColumn;

		public UploadListUserControl()
		{
			InitializeComponent();
		}

		public bool DisplayStatusColumn
		{
			get { return StatusColumn.Visible; }
			set { StatusColumn.Visible = value; }
		}

		public bool DisplayStartTimeColumn
		{
			get { return StartTimeColumn.Visible; }
			set { StartTimeColumn.Visible = value; }
		}

		public bool DisplayCompletionTimeColumn
		{
			get { return CompletionTimeColumn.Visible; }
			set { CompletionTimeColumn.Visible = value; }
		}

		public bool DisplayResumeColumn
		{
			get { return ResumeColumn.Visible; }
			set { ResumeColumn.Visible = value; }
		}

		public bool DisplayPauseColumn
		{
			get { return PauseColumn.Visible; }
			set { PauseColumn.Visible = value; }
		}

		public bool DisplayDeleteColumn
		{
			get { return DeleteColumn.Visible; }
			set { DeleteColumn.Visible = value; }
		}

		/// <summary>
		/// Both are set because UseColumnTextForButtonValue makes every button show the column's
		/// Text.
		/// </summary>
		public string DeleteColumnText
		{
			get { return DeleteColumn.Text; }
			set
			{
				DeleteColumn.Text = value;
				DeleteColumn.HeaderText = value;
			}
		}

		public int WidthFileNameColumn
		{
			get { return FileNameColumn.Width; }
			set { FileNameColumn.Width = value; }
		}

		/// <summary>
		/// Write-only, and value must not be null. AutoGenerateColumns is false, so only the four
		/// columns with a DataPropertyName show table data.
		/// </summary>
		public UploadListDataSet DataSource
		{
			set { UploadsGridView.DataSource = value.Uploads; }
		}

		/// <summary>
		/// Fits every column but the file name's to its content.
		/// </summary>
		public void AutoSizeGrid()
		{
			foreach (DataGridViewColumn column in UploadsGridView.Columns)
			{
				// The file name keeps the width set through WidthFileNameColumn.
				if (column != FileNameColumn)
				{
					UploadsGridView.AutoResizeColumn(column.Index, DataGridViewAutoSizeColumnMode.AllCells);
				}
			}
		}

		private void UploadsGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			// RowIndex is -1 for a header click, which has no row to act on.
			if (e.RowIndex < 0 || UploadRowAction == null)
				return;

			RowActionType action;
			if (e.ColumnIndex == ResumeColumn.Index)
				action = RowActionType.Resume;
			else if (e.ColumnIndex == PauseColumn.Index)
				action = RowActionType.Pause;
			else if (e.ColumnIndex == DeleteColumn.Index)
				action = RowActionType.Delete;
			else
				return;

			// The cast assumes DataSource was set, so each bound item is a DataRowView over a row
			// of the Uploads table.
			DataRowView view = (DataRowView)UploadsGridView.Rows[e.RowIndex].DataBoundItem;
			UploadRowAction(this, new UploadRowActionEventArgs((UploadListDataSet.UploadsRow)view.Row, action));
		}

		/// <summary>
		/// Mono's grid removes the selected rows on the Delete key without raising
		/// UserDeletingRow, so the grid itself deletes no rows (AllowUserToDeleteRows stays false)
		/// and the key is handled here.
		/// </summary>
		private void UploadsGridView_KeyDown(object sender, KeyEventArgs e)
		{
			// Where the Delete column is hidden, the key deletes nothing.
			if (e.KeyCode != Keys.Delete || !DeleteColumn.Visible)
				return;

			// Copied first because each Row.Delete drops its grid row from SelectedRows while the
			// loop runs.
			DataGridViewRow[] rows = new DataGridViewRow[UploadsGridView.SelectedRows.Count];
			UploadsGridView.SelectedRows.CopyTo(rows, 0);
			foreach (DataGridViewRow row in rows)
			{
				// A fresh args per row, so a cancel on one row does not carry over to the next;
				// with no subscriber every selected row is deleted.
				DataGridViewRowCancelEventArgs deleting = new DataGridViewRowCancelEventArgs(row);
				if (RowDeleting != null)
					RowDeleting(this, deleting);
				if (!deleting.Cancel)
					((DataRowView)row.DataBoundItem).Row.Delete();
			}
			// Marked handled so the key goes no further in the grid.
			e.Handled = true;
		}

		#region Component Designer generated code
		/// <summary>
		/// Sets the grid read-only with full-row selection and no user add or delete, adds the
		/// seven columns in display order and wires the click and key handlers.
		/// </summary>
		private void InitializeComponent()
		{
			this.UploadsGridView = new System.Windows.Forms.DataGridView();
			this.FileNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.StatusColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.StartTimeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.CompletionTimeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ResumeColumn = new System.Windows.Forms.DataGridViewButtonColumn();
			this.PauseColumn = new System.Windows.Forms.DataGridViewButtonColumn();
			this.DeleteColumn = new System.Windows.Forms.DataGridViewButtonColumn();
			((System.ComponentModel.ISupportInitialize)(this.UploadsGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// UploadsGridView
			// 
			this.UploadsGridView.AllowUserToAddRows = false;
			this.UploadsGridView.AllowUserToDeleteRows = false;
			this.UploadsGridView.AutoGenerateColumns = false;
			this.UploadsGridView.BackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(213)))), ((int)(((byte)(228)))), ((int)(((byte)(243)))));
			this.UploadsGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.FileNameColumn,
            this.StatusColumn,
            this.StartTimeColumn,
            this.CompletionTimeColumn,
            this.ResumeColumn,
            this.PauseColumn,
            this.DeleteColumn});
			this.UploadsGridView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.UploadsGridView.Name = "UploadsGridView";
			this.UploadsGridView.ReadOnly = true;
			this.UploadsGridView.RowHeadersVisible = false;
			this.UploadsGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.UploadsGridView.TabIndex = 0;
			this.UploadsGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.UploadsGridView_CellContentClick);
			this.UploadsGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.UploadsGridView_KeyDown);
			// 
			// FileNameColumn
			// 
			this.FileNameColumn.DataPropertyName = "FileName";
			this.FileNameColumn.HeaderText = "File";
			this.FileNameColumn.Name = "FileNameColumn";
			// 
			// StatusColumn
			// 
			this.StatusColumn.DataPropertyName = "Status";
			this.StatusColumn.HeaderText = "Status";
			this.StatusColumn.Name = "StatusColumn";
			// 
			// StartTimeColumn
			// 
			this.StartTimeColumn.DataPropertyName = "StartTime";
			this.StartTimeColumn.HeaderText = "Started";
			this.StartTimeColumn.Name = "StartTimeColumn";
			// 
			// CompletionTimeColumn
			// 
			this.CompletionTimeColumn.DataPropertyName = "CompletionTime";
			this.CompletionTimeColumn.HeaderText = "Completed";
			this.CompletionTimeColumn.Name = "CompletionTimeColumn";
			// 
			// ResumeColumn
			// 
			this.ResumeColumn.HeaderText = "Resume";
			this.ResumeColumn.Name = "ResumeColumn";
			this.ResumeColumn.Text = "Resume";
			this.ResumeColumn.UseColumnTextForButtonValue = true;
			// 
			// PauseColumn
			// 
			this.PauseColumn.HeaderText = "Pause";
			this.PauseColumn.Name = "PauseColumn";
			this.PauseColumn.Text = "Pause";
			this.PauseColumn.UseColumnTextForButtonValue = true;
			// 
			// DeleteColumn
			// 
			this.DeleteColumn.HeaderText = "Delete";
			this.DeleteColumn.Name = "DeleteColumn";
			this.DeleteColumn.Text = "Delete";
			this.DeleteColumn.UseColumnTextForButtonValue = true;
			// 
			// UploadListUserControl
			// 
			this.Controls.Add(this.UploadsGridView);
			this.Font = new System.Drawing.Font("Verdana", 7.8F);
			this.Name = "UploadListUserControl";
			this.Size = new System.Drawing.Size(636, 321);
			((System.ComponentModel.ISupportInitialize)(this.UploadsGridView)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
