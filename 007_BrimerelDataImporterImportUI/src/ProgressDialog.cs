using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Help;
using Brimerel.DataImport.Utilities;
using Brimerel.DataImport.Utilities.ImportService;
using Brimerel.DataImporter.Properties;

namespace Brimerel.DataImporter.ImportUI
{
	/// <summary>
	/// Display and control the progress of a background worker thread handling imports
	/// of Data Files.
	/// </summary>
	partial class ProgressDialog : Syncfusion.Windows.Forms.Office2007Form
	{
		internal const String PendingKey = "Pending";
		internal const String InProgressKey = "InProgress";
		internal const String SuccessKey = "Success";
		internal const String WarningKey = "Warning";
		internal const String ErrorKey = "Error";
		internal const String InfoKey = "Info";
		readonly ServiceBackgroundWorker m_BackgroundWorker;

		// Since we want to keep the window open after the background worker has
		// finished, we need to inhibit closing the form.  However, in order to
		// really close the form, we need to set this to false in order to allow
		// the form to close.
		Boolean m_KeepWindowOpen;

		Boolean m_HasErrors;

		// If we handle the cancel event, we have to indicate that in the
		// FormClosing event.  If the form closes on its own, we need to
		// force the cancel
		Boolean m_CancelHandled;

		// Private constructor called from the one that takes the import task collection
		// Needed to configure stuff that is not dependent on the import task collection
		ProgressDialog()
		{
			// Set before any control exists, so closing is blocked from the start.
			m_KeepWindowOpen = true;
			InitializeComponent();

			Icon = Resources.data_importer;

			// pendingBitmap is an empty 16 x 16 bitmap, so that we don't have to
			// change the image to "pending" a task, since it's really just the
			// default state, we just clear the image and remove the text.
			var pendingBitmap = new Bitmap(16, 16);
			using (Graphics graphics = Graphics.FromImage(pendingBitmap))
			{
				graphics.Clear(Color.Transparent);
			}

			// The Pending image is a blank transparent 16 x 16 bitmap, so a pending node shows no
			// icon.
			animatedImageList.AddImage(PendingKey, pendingBitmap);
			animatedImageList.AddAnimatedImage(InProgressKey, Resources.Progress);
			animatedImageList.AddImage(SuccessKey, Resources.Tick);
			animatedImageList.AddImage(InfoKey, Resources.Info);
			animatedImageList.AddImage(WarningKey, Resources.Warning);
			animatedImageList.AddImage(ErrorKey, Resources.Error);

			// Set the AnimatedImageList to animate
			animatedImageList.TreeView = treeView;

			// The tree view can disturb the progress bar range, so it is set explicitly
			// to 0-100%.
			progressBar.Minimum = 0;
			progressBar.Maximum = 100;

			// Apply the Mivotor colors here to atomically change all controls
			Mivotor.Common.Controls.ChromeleonColors.Apply(this);

			HelpButtonClicked += OnHelpButtonClicked;
			HelpRequested += OnHelpRequested;
			// The title starts at 0 percent and is updated as progress arrives.
			Text = String.Format(Resources.ProgressDialogTitle, 0);

			// See the comment at the declaration of m_KeepWindowOpen
			FormClosing += (o, e) => e.Cancel = m_KeepWindowOpen;
		}

		/// <summary>
		/// Creates the dialog for the given import tasks; the import starts once the dialog is shown.
		/// </summary>
		public ProgressDialog(ReadOnlyCollection<ImportTask> tasks)
			: this()
		{
			m_BackgroundWorker = new ServiceBackgroundWorker(tasks);
			m_BackgroundWorker.ProgressChanged += BackgroundWorkerOnProgressChanged;
			m_BackgroundWorker.TaskStateChanged += BackgroundWorkerOnTaskStateChanged;
			m_BackgroundWorker.RunWorkerCompleted += BackgroundWorkerOnRunWorkerCompleted;
			m_BackgroundWorker.LogEventReceived += BackgroundWorkerOnLogEventReceived;

			foreach (ImportTask task in tasks)
			{
				ProgressDialogTreeNode node = new ProgressDialogTreeNode(task, animatedImageList);
				treeView.Nodes.Add(node);
			}

			// With zero or one task, the single-item text is shown.
			labelItemCount.Text = tasks.Count > 1
				? String.Format(Resources.ProgressDialogTotalItems, tasks.Count)
				: Resources.ProgressDialogSingleItem;

			// The worker is started only once the dialog is visible, and all nodes already exist
			// by then.
			Shown += OnShown;
		}

		/// <summary>Used for unit tests</summary>
		internal IEnumerable<ImportTask> Errors
		{
			get
			{
				return treeView.Nodes.Cast<ProgressDialogTreeNode>().Where(node => node.HasErrors)
							.Select(node => new { node, node.Task })
							.Select(a => a.Task);
			}
		}

		void OnHelpRequested(Object sender, HelpEventArgs hlpevent)
		{
			ShowHelp();
			hlpevent.Handled = true;
		}

		void OnHelpButtonClicked(Object sender, CancelEventArgs cancelEventArgs)
		{
			ShowHelp();
			cancelEventArgs.Cancel = true;
		}

		void ShowHelp()
		{
			HelpManager helpManager = new HelpManager();
			helpManager.DisplayTopicId(this, HelpTopicId.Import_Progress_Window);
		}

		// Called in an arbitrary thread context.
		void BackgroundWorkerOnLogEventReceived(Object sender, LogEventArgs logEventArgs)
		{
			// Invoke blocks the worker until the message has been added to its node.
			if (treeView.InvokeRequired)
			{
				Action<Object, LogEventArgs> invoker = BackgroundWorkerOnLogEventReceived;
				treeView.Invoke(invoker, new Object[] { sender, logEventArgs });
				return;
			}

			Guid guid = logEventArgs.Guid;
			ProgressDialogTreeNode node = GetNode(guid);

			// The node can legitimately be null if the background worker receives a log event
			// before the dialog is fully shown and data initialised.
			if (node != null)
			{
				String message = logEventArgs.Message;
				LogEventArgs.EventSeverity severity = logEventArgs.Severity;
				switch (severity)
				{
					default:
						node.AddInfo(message);
						break;

					case LogEventArgs.EventSeverity.Warning:
						node.AddWarning(message);
						break;

					case LogEventArgs.EventSeverity.Error:
						node.AddError(message);
						// Any error message makes the final button press offer a retry instead of
						// opening the result.
						m_HasErrors = true;
						break;
				}
				node.Expand();
			}
		}

		void BackgroundWorkerOnRunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs runWorkerCompletedEventArgs)
		{
			buttonMain.Text = Resources.ButtonTextClose;
			labelItemCount.Text = Resources.ProgressDialog_Import_complete;
			labelCurrentItem.Text = String.Empty;
			Text = Resources.ProgressDialog_Import_complete;
		}

		// Called in an arbitrary thread context.
		void BackgroundWorkerOnTaskStateChanged(Object sender, TaskStateChangedEventArgs taskStateChangedEventArgs)
		{
			// Task state events can still arrive after the dialog is disposed. Returning early
			// avoids the Invoke calls in GetNode and SetCurrentItem on a destroyed window.
			if (IsDisposed)
			{
				return;
			}

			Guid guid = taskStateChangedEventArgs.Guid;
			ProgressDialogTreeNode progressDialogTreeNode = GetNode(guid);
			var taskState = taskStateChangedEventArgs.State;
			switch (taskState)
			{
				case TaskState.InProgress:
					SetCurrentItem(progressDialogTreeNode);
					break;

				case TaskState.Cancelled:
					Invoke(new Action(() => progressDialogTreeNode.SetComplete(false)));
					break;

				// Every state other than Started and Cancelled, including failures, marks the node
				// as complete.
				default:
					Invoke(new Action(() => progressDialogTreeNode.SetComplete(true)));
					break;
			}
		}

		void SetCurrentItem(ProgressDialogTreeNode node)
		{
			if (InvokeRequired)
			{
				Action<ProgressDialogTreeNode> invoker = SetCurrentItem;
				Invoke(invoker, new Object[] { node });
				return;
			}

			ImportTask importTask = node.Task;

			node.SetInProgress();

			labelCurrentItem.Text = String.Format(Resources.ProgressDialogCurrentItem, importTask.Name);
		}

		ProgressDialogTreeNode GetNode(Guid guid)
		{
			if (InvokeRequired)
			{
				// This is a call from a non UI thread into the UI, so we get to wait
				// for it to return, otherwise you enter into an evil evil world of
				// race conditions, and that's bad.
				Func<Guid, TreeNode> dlgt = GetNode;
				// Invoke blocks until the UI thread has searched the tree, so the node returned
				// here is never read while the tree is being changed.
				var resultNode = (ProgressDialogTreeNode)Invoke(dlgt, new Object[] { guid });
				return resultNode;
			}

			// Only top-level nodes are searched. Returns null when no node has this Guid.
			return
				treeView.Nodes.Cast<ProgressDialogTreeNode>()
						.Where(treeNode => treeNode.Guid == guid)
						.FirstOrDefault();
		}

		void OnShown(Object sender, EventArgs eventArgs)
		{
			// Once this form is visible, we can then kick off the background worker
			// to do the import
			m_BackgroundWorker.RunWorkerAsync();
		}

		void BackgroundWorkerOnProgressChanged(Object sender, ProgressChangedEventArgs progressChangedEventArgs)
		{
			Int32 progressPercentage = progressChangedEventArgs.ProgressPercentage;
			// ProgressBar throws if the value lies outside the 0-100 range set in the constructor.
			progressBar.Value = progressPercentage;
			Text = String.Format(Resources.ProgressDialogTitle, progressPercentage);
			TaskbarProgress.SetValue(Handle, progressPercentage, 100);
		}

		void CancelCloseClick(object sender, EventArgs e)
		{
			// Importing has not completed?
			if (m_BackgroundWorker.IsBusy)
			{
				DialogResult result = MessageBox.Show(
					this,
					Resources.CancelImportPrompt,
					Resources.CancelImportCaption,
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question,
					MessageBoxDefaultButton.Button2);

				// If we want to stop...
				if (result == DialogResult.Yes)
				{
					m_BackgroundWorker.CancelAsync();
					// Setting this does not close the dialog yet, because m_KeepWindowOpen is
					// still true. The user must press the button again once the worker has
					// stopped.
					DialogResult = DialogResult.Cancel;
				}
				// The flag is set even when the user answers No. A close that led here is then not
				// prompted a second time. m_KeepWindowOpen stays true, so that close is cancelled
				// and the dialog stays up while the worker is busy.
				m_CancelHandled = true;
				return;
			}
			else if (m_HasErrors)
			{
				// Yes or No is passed back to the caller as the dialog result, offering a retry of
				// the failed imports.
				DialogResult = MessageBox.Show(
					this,
					Resources.RetryMessageText,
					Resources.RetryMessageCaption,
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question);
			}
			else // The thing is finished
			{
				DialogResult = DialogResult.OK;

				// Need to open the created data sources
				if (m_BackgroundWorker.LastSuccessfulSequence != null)
				{
					// Only the last successful sequence is opened, even when several tasks
					// succeeded.
					DataImporterApplication.OpenInConsole(new[] { m_BackgroundWorker.LastSuccessfulSequence.ToString() });
				}
			}

			// This basically disables the FormClosing event and allows the dialog to actually
			// close if we're not displaying a message
			m_KeepWindowOpen = false;
			// Set before Close() so that the FormClosing raised by this Close() does not re-enter
			// CancelCloseClick.
			m_CancelHandled = true;

			Close();
		}

		/// <summary>
		/// Runs for every close, including the title-bar X and Alt+F4. A close not started by
		/// CancelCloseClick is routed through it so the user still sees the cancel or retry prompt.
		/// The flag is cleared afterwards so the next close is checked again.
		/// </summary>
		void ProgressDialogFormClosing(object sender, FormClosingEventArgs e)
		{
			if (!m_CancelHandled)
			{
				CancelCloseClick(sender, e);
			}
			m_CancelHandled = false;
		}
	}
}
