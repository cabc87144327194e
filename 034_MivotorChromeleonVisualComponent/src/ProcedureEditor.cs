/*
 * Hosts one procedure in an editor window and runs its edit, save, save-as, reload and close flows
 * inside a transaction owned by the editor. The private constructor creates a
 * DataItemTransactionContext with its own CommittableTransaction, registers it as a sub-context of
 * the cache-wide MultiTransactionContext, and builds a ProcedureEditorContext that OnLoad hands to
 * every IProcedureControl in the tabs. Menu clicks and the closing prompt validate the views, then
 * go through privilege and lock checks into Save, which commits the head transaction and opens a
 * new one for later edits. Lock-state changes raised by the transaction context become message bar
 * entries, and closing the form rolls back the open transaction and detaches the sub-context.
 * Window position and size are stored per user, and on restore they are shifted so the window does
 * not land exactly on another open editor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Transactions;
using System.Windows.Forms;
using Mivotor.Common.Configuration;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Common.Scheduler.Clients;
using Mivotor.Chromeleon.Common.Scheduler.Exceptions;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using Mivotor.Chromeleon.Data.Locking;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Chromeleon.UserInterface.DataTypeControls;
using Mivotor.Chromeleon.UserManager.UserInterface;
using log4net;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    /// <summary>
    /// Each instance edits exactly one procedure; Save As switches the editor to the saved copy and
    /// raises ProcedureChanged.
    /// </summary>
    public class ProcedureEditor : Syncfusion.Windows.Forms.Office2007Form
    {
        private readonly ProcedureEditorContext m_Context;
        /// <summary>
        /// Used by ScheduleCopyTask to request copy tasks that push a procedure to controller
        /// vaults.
        /// </summary>
        private readonly IConsoleSchedulerClient m_ConsoleSchedulerAccess;
    	/// <summary>
    	/// Always assigned through the TransactionContext property, so the LockingChanged
    	/// subscription moves with the active context.
    	/// </summary>
    	private DataItemTransactionContext m_TransactionContext;
        /// <summary>
        /// Wraps m_MessageBar and hands out the Guid ids kept in m_LockMessage and m_StaleMessage.
        /// </summary>
        private readonly MultiMessageBarController m_MessageBarController;
        private readonly HelpManager m_HelpManager = new HelpManager();
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(ProcedureEditor));

        /// <summary>
        /// Guid.Empty means the lock message has never been added; ClearMessageBar checks for this
        /// before clearing.
        /// </summary>
        private Guid m_LockMessage = Guid.Empty;
        /// <summary>
        /// Id of the stale-data message; the reload link is acted on only when its click carries
        /// this id.
        /// </summary>
        private Guid m_StaleMessage = Guid.Empty;

        /// <summary>
        ///   defines the category we are using when searching for user contexts
        /// </summary>
        internal const string CategoryProperty = "Category";
        /// <summary>
        /// Name of the procedure created by the parameterless constructor until the user picks a
        /// name in the save dialog.
        /// </summary>
        internal const string NewProcedureName = "new_eWorkflow";

        /// <summary>
        /// Section and setting keys under which ApplyViewSettings reads, and OnClosing writes, the
        /// window location and size.
        /// </summary>
        internal const string ProcedureEditorSectionName = "eWorkflowEditorSection";
        internal const string ProcedureEditorViewSettingName = "ViewSettings";
        /// <summary>
        /// Id placed in the stale message's link markup and compared in
        /// OnMessageBarControllerNotificationLinkClicked.
        /// </summary>
        internal const string ReloadLinkId = "reload";

        /// <summary>
        /// Creates an editor for a new, unsaved procedure in Creation mode, so the first save asks
        /// for a data source and a name.
        /// </summary>
        public ProcedureEditor()
            : this(new Procedure(NewProcedureName) as IProcedure, ProcedureEditorMode.Creation)
        {
            string procedureEditorCaption = string.Format(Properties.Resources.ProcedureEditorCaption, m_Context.Procedure.Name);
            // The trailing asterisk marks the new procedure as unsaved; OnSaveRequired leaves this
            // caption alone because it only acts in Modification mode.
            Text = string.Format("{0}{1}", procedureEditorCaption, "*");
        }

        /// <summary>
        /// Opens an existing procedure in Modification mode, so Save writes it back to its current
        /// parent.
        /// </summary>
        public ProcedureEditor(IProcedure procedure)
            : this(procedure, ProcedureEditorMode.Modification)
        {
            Text = string.Format(Properties.Resources.ProcedureEditorCaption, procedure.Name);
        }

		/// <summary>
		/// The order matters: InitializeComponent must create m_MessageBar before the controller
		/// wraps it, and the TransactionContext must exist before its transaction is assigned.
		/// m_Context is created last, so the Procedure property returns null while
		/// ApplyViewSettings runs.
		/// </summary>
		private ProcedureEditor(IProcedure procedure, ProcedureEditorMode editorMode)
		{
			InitializeComponent();
		    m_ConsoleSchedulerAccess = ConsoleSchedulerAccess.New();

		    Icon = Properties.Resources.ProcedureIcon;

		    m_MessageBarController = new MultiMessageBarController(m_MessageBar);
		    m_MessageBarController.NotificationLinkClicked += OnMessageBarControllerNotificationLinkClicked;

		    ApplyViewSettings();

		    // FailsIfDataItemLocked makes this context refuse a procedure that is already locked;
		    // it is set through the property so OnTransactionContextLockingChanged is subscribed.
		    TransactionContext = new DataItemTransactionContext(procedure, true, DataItemTransactionContext.LockingBehavior.FailsIfDataItemLocked);

		    // The cache's transaction context has to be a MultiTransactionContext; with any other
		    // type the cast gives null and the next call throws.
		    var transactionContext = ItemCache.TransactionContext as MultiTransactionContext;
		    transactionContext.AddSubTransactionContext(TransactionContext);

		    // A TimeSpan.MaxValue timeout keeps the transaction open for as long as the editor is;
		    // it ends only with a commit in Save, a rollback on reload or close, or replacement on
		    // Save As.
		    TransactionContext.Transaction = new System.Transactions.CommittableTransaction(TimeSpan.MaxValue);

		    m_Context = new ProcedureEditorContext(procedure, editorMode, s_Logger);
		    // Raised by the context when edits make a save necessary; the handler adds the
		    // modified marker to the caption.
		    m_Context.ProcedureSaveRequired += OnSaveRequired;
    
		    FormClosing += OnProcedureEditorFormClosing;
		    FormClosed += OnProcedureEditorFormClosed;

		    m_SaveMenuItem.ShortcutKeys = (Keys.Control | Keys.S);
		}

        /// <summary>
        /// Runs after a successful commit and before a stale reload. It removes whichever lock or
        /// stale message is still shown and puts back the normal save icon that the locking handler
        /// replaced.
        /// </summary>
        private void ClearMessageBar()
        {
            // Clear stale connection and lock message if they exist
            if (m_LockMessage != Guid.Empty && m_MessageBarController.ContainsMessage(m_LockMessage))
            {
                m_MessageBarController.ClearMessage(m_LockMessage);
            }
            if (m_StaleMessage != Guid.Empty && m_MessageBarController.ContainsMessage(m_StaleMessage))
            {
                m_MessageBarController.ClearMessage(m_StaleMessage);
            }

            // Restore the default save image
            m_SaveMenuItem.Image = Properties.Resources.Save_16x16;
        }

        /// <summary>
        /// This pass-through override is sealed, so the constructors can assign Text without
        /// reaching an override in a derived class that has not been constructed yet.
        /// </summary>
        public sealed override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        /// <summary>
        /// Returns the <see cref="Procedure"/> associated with this editor.
        /// </summary>
        public IProcedure Procedure
        {
            get
            {
                // Null until the private constructor has created m_Context.
                return m_Context != null ? m_Context.Procedure : null;
            }
        }

        private TypeConverter m_ProcedureStateConverter;

        /// <summary>
        /// Created on first access and then cached for the lifetime of the editor.
        /// </summary>
        protected TypeConverter ProcedureStateConverter
        {
            get
            {
                if (m_ProcedureStateConverter == null)
                    m_ProcedureStateConverter = TypeDescriptor.GetConverter(typeof(ProcedureState));
                return m_ProcedureStateConverter;
            }
        }

        /// <summary>
        /// This event fires if the editor's DataItem(Procedure) has changed.
        /// This happens with Save As.
        /// </summary>
        public event EventHandler<ProcedureChangedEventArgs> ProcedureChanged;

        /// <summary>
        /// Moves p diagonally until it matches no open editor's location. Example: with editors at
        /// (100,100) and (112,112), p=(100,100) becomes (112,112), the recursive call moves it to
        /// (124,124), and that point is returned. If an offset point leaves the screen bounds, the
        /// search starts again at the screen's top-left corner.
        /// </summary>
        private static Point AdjustLocation(Point p, Screen scr)
        {
            // Based on this workflow's location set by both lowerleft and upperleft corner
            var newPoint = p;

            var procEditorList = ProcedureEditorManager.Instance.EditorList;
            foreach (ProcedureEditor proc in procEditorList)
            {
                Debug.Assert(proc != null, "Editor spot does not reference a valid ProcedureEditor");
                // Only exact location matches count; overlapping windows at other positions are
                // not moved.
                if (proc.Location.Equals(newPoint))
                {
                    // Fixed 12-pixel step on both axes.
                    newPoint.Offset(12, 12);
                    if (scr.Bounds.Contains(newPoint))
                    {
                        // The recursive call rechecks the shifted point against every editor, and
                        // the outer loop then goes on comparing the result with the remaining
                        // editors.
                        newPoint = AdjustLocation(newPoint, scr);
                    }
                    else
                    {
                        newPoint = AdjustLocation(new Point(scr.Bounds.X, scr.Bounds.Y), scr);
                    }
                }               
            }
            return newPoint;
        }

        /// <summary>
        /// With no stored setting the designer defaults stay in effect. Stored bounds that are
        /// visible on some screen are applied exactly, after AdjustLocation; otherwise Windows
        /// picks the location and only the stored size is kept.
        /// </summary>
        private void ApplyViewSettings()
        {
            ViewSettings viewSetting;
            if (CmConfiguration.TryReadUserSetting(
                                ProcedureEditorSectionName,
                                ProcedureEditorViewSettingName,
                                out viewSetting))
            {
                // If saved view setting is available then use it.
                Screen screen;

                var dtBounds = new Rectangle(viewSetting.Location, viewSetting.WindowSize);
                // screen is the screen that shows the stored bounds; AdjustLocation uses its
                // bounds for wrapping.
                if (ViewSettings.IsVisibleOnAnyScreen(dtBounds, out screen))
                {
                    var adjustedPoint = AdjustLocation( viewSetting.Location, screen);
                    dtBounds.Location = adjustedPoint;

                    // Manual start position is needed, or DesktopBounds would be overridden when
                    // the form is shown.
                    StartPosition = FormStartPosition.Manual;
                    DesktopBounds = dtBounds;
                }
                else
                {
                    StartPosition = FormStartPosition.WindowsDefaultLocation;

                    Size = viewSetting.WindowSize;
                }
            }
        }

        /// <summary>
        /// The event is raised after the procedure saving no matter save or save as
        /// </summary>
        /// <param name="arg"></param>
        protected virtual void OnProcedureChanged(ProcedureChangedEventArgs arg)
        {
            if (ProcedureChanged != null)
            {
                ProcedureChanged(this, arg);
            }
        }

        /// <summary>
        /// Finds the procedure of that name in the target data source and checks its lock state.
        /// Returns true (go ahead) when the data source is not in the cache, is not an IDataSource,
        /// or holds no procedure with that name.
        /// </summary>
        private bool CheckTransactionState(Uri dataSource, string procedureName)
        {
            IDataItem dataItem;
            if (ItemCache.TryGetItem(dataSource, out dataItem))
            {
                var vault = dataItem as IDataSource;
                if (vault != null)
                {
                    IProcedure proc;
                    if (vault.Procedures.TryGetValue(procedureName, out proc))
                    {
                        // The found procedure's status is read after the locks of this editor's
                        // own transaction are rechecked.
                        return CheckTransactionState(proc);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Rechecks locks for the editor's current transaction, then reads the procedure's lock
        /// status. It warns and returns false when another instance holds the lock or the data is
        /// stale, and returns true for a null procedure.
        /// </summary>
        private bool CheckTransactionState(IProcedure procedure)
        {
            if (procedure != null)
            {
                try
                {
                    // This refreshes procedure.TransactionLockStatus, which is read below.
                    LockingComponent.RecheckLocksOfTransactions(new[] { TransactionContext.Transaction }, false, false);
                }
                catch (DataVaultServiceException error)
                {
                    // Only server technical problems and communication errors may be ignored, and
                    // only when LockingComponent.IgnoreCommunicationErrors allows it for this
                    // procedure; any other error goes to the caller's catch.
                    var commonIssue = error.DataVaultError == DataVaultError.ServerTechnicalProblem
                                      || error.DataVaultError == DataVaultError.CommunicationError;
                    if (!commonIssue || !LockingComponent.IgnoreCommunicationErrors(procedure))
                    {
                        throw;
                    }
                }
                catch (TimeoutException)
                {
                    // Timeouts follow the same rule as communication errors.
                    if (!LockingComponent.IgnoreCommunicationErrors(procedure))
                    {
                        throw;
                    }
                }

                if (procedure.TransactionLockStatus.CurrentState == TransactionLockStates.LockedByOtherInstance)
                {
                    // The warning names the user and the upper-cased host holding the lock and
                    // suggests Save As.
                    var message = string.Format(Properties.Resources.LockedTrySaveAs,
                                                procedure.TransactionLockStatus.OtherInstance.UserName,
                                                procedure.TransactionLockStatus.OtherInstance.HostName.ToUpper());
                    MessageBox.Show(this, message, Properties.Resources.SaveProcedureFailed,
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                if (procedure.TransactionLockStatus.CurrentState == TransactionLockStates.StaleData)
                {
                    MessageBox.Show(this,
                                    Properties.Resources.StaleTrySaveAs, Properties.Resources.SaveProcedureFailed,
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Copies the procedure under a name and data source picked in the dialog, saves the copy
        /// in a new transaction, and, only if that works, makes the copy the edited procedure and
        /// drops the old transaction. On refusal or failure the editor stays on the original
        /// procedure and its transaction.
        /// </summary>
        private void SaveProcedureAs()
        {
            // Fires the editor saving so that new context is in place
            m_Context.NotifyEditorSaving();

			// Save current cursor
			var currentCursor = Cursor;
			// The finally block restores the cursor captured above on every exit, including the
			// early returns inside the dialog block.
			try
			{
				Cursor = Cursors.WaitCursor;

				IDataSource parentItem = null;
				// Fires the editor save as so that new context is in place
				m_Context.NotifyEditorSavingAs();
				// The dialog is given the current procedure; SaveProcedure's Creation path opens
				// it without one.
				using (var saveDialog = new SaveProcedureDialog(m_Context.Procedure))
				{
					if (saveDialog.ShowDialog(this) == DialogResult.OK)
					{
						// Call Update() because some visual controls call pass focus back to the applicatoin window
						// after the Ok button has been clicked, and pressing enter would do the save and
						// close this editor without concluding the value transfer into the item.
						Update();

						// The wait cursor is set again after the modal dialog has closed.
						Cursor = Cursors.WaitCursor;

						try
						{
							parentItem = ItemCache.GetItem(saveDialog.SelectedDataSource) as IDataSource;
							// Check for data system privilege before saving a procedure
							AccessCheck.CheckPrivilege(parentItem, "CreateEWorkflow");
							// Overwriting an existing procedure needs the delete privilege as well
							// as the create privilege.
							if (saveDialog.OverwriteExisting)
							{
								AccessCheck.CheckPrivilege(parentItem, "DeleteEWorkflow");
							}

							// A locked data source stops the save before any transaction is
							// changed.
							if (parentItem.Locked)
							{
								MessageBox.Show(this, Properties.Resources.SaveEworkflowDataVaultLockedText, Properties.Resources.SaveEworkflowDataVaultLockedCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
								return;
							}

							// Checks for a lock conflict with any procedure that already has the
							// target name in the target data source.
							if (!CheckTransactionState(saveDialog.SelectedDataSource, saveDialog.ProcedureName))
							{
								return;
							}

							// The name lookup ignores case, so "Run1" finds an existing "RUN1".
							var existingWorkflow =
								parentItem.Procedures.FirstOrDefault(
									proc =>
									string.Equals(proc.Name, saveDialog.ProcedureName, StringComparison.OrdinalIgnoreCase));

							// Refuses to save the procedure over its own stored item; this is
							// checked only when the current procedure's URL is absolute.
							if (existingWorkflow != null &&
								m_Context.Procedure.Url.IsAbsoluteUri &&
								UriHelper.IsUriMatch(existingWorkflow.Url, m_Context.Procedure.Url))
							{
								MessageBox.Show(this, Properties.Resources.SaveAsOverItselfMessage,
												Properties.Resources.SaveAsOverItselfCaption, MessageBoxButtons.OK,
												MessageBoxIcon.Warning);
								return;
							}

							// The copy has no parent yet; Save attaches it to parentItem inside
							// the new transaction.
							var newProcedure = m_Context.Procedure.CopyTo(null, saveDialog.ProcedureName,
										 CopyOptions.Overwrite) as IProcedure;

							var transactionContext = ItemCache.TransactionContext as MultiTransactionContext;
							// The old context is kept so it can be restored if the save fails.
							var oldTransactionContext = TransactionContext;
							// Assigned through the property, so lock notifications now come from
							// the copy's context.
							TransactionContext = new DataItemTransactionContext(newProcedure, true, DataItemTransactionContext.LockingBehavior.FailsIfDataItemLocked);
							transactionContext.AddSubTransactionContext(TransactionContext);

							TransactionContext.Transaction = new System.Transactions.CommittableTransaction(TimeSpan.MaxValue);

							// Save the procedure
							var saveAsSuccess = Save(newProcedure, parentItem, saveDialog.ProcedureName, saveDialog.OverwriteExisting);

							// Only after a successful save are the original's uncommitted edits
							// rolled back and its sub-context removed from the cache's multi
							// context.
							if (saveAsSuccess && newProcedure != null)
							{
								if (oldTransactionContext != null && oldTransactionContext.Transaction != null)
								{
									oldTransactionContext.Transaction.Rollback();
									transactionContext.RemoveSubTransactionContext(oldTransactionContext);
								}

								// From here on the editor edits the copy, and listeners get an
								// Added change for it.
								m_Context.Procedure = newProcedure;
								m_Context.NotifyEditorSaved();
								OnProcedureChanged(new ProcedureChangedEventArgs(
									newProcedure, this, ProcedureChangedType.Added));

								// Moving to Modification means a later Save writes to the new
								// parent in place instead of showing the dialog again.
								if (m_Context.Mode == ProcedureEditorMode.Creation)
								{
									m_Context.Mode = ProcedureEditorMode.Modification;
								}
								Text = string.Format(Properties.Resources.ProcedureEditorCaption, newProcedure.Name);
							}
							else
							{
								// On failure the copy's sub-context is removed and the original
								// context, with its open transaction, becomes active again.
								transactionContext.RemoveSubTransactionContext(TransactionContext);
								TransactionContext = oldTransactionContext;
							}
						}
						catch (MissingPrivilegeException exception)
						{
							// Missing privileges are reported by their own handler; all other
							// errors are reported and logged, and the editor keeps its state.
							MissingPrivilegeExceptionHandler.ReportMissingPrivilege(exception);
						}
						catch (Exception exception)
						{
							ChromeleonExceptionHandler.ReportError(exception, Properties.Resources.SaveProcedureFailed);
							s_Logger.Error(exception.Message, exception);
						}
					}
				}
			}
			finally
			{
				Cursor = currentCursor;
			}
		}

        /// <summary>
        /// Returns true only when the procedure was committed. In Creation mode a dialog picks the
        /// data source and name; in Modification mode the procedure is saved into its current
        /// parent. A false result cancels the close in OnProcedureEditorFormClosing.
        /// </summary>
        private bool SaveProcedure()
		{
            m_Context.NotifyEditorSaving();

			// save current cursor and set a new one
			var currentCursor = Cursor;
			try
			{
				Cursor = Cursors.WaitCursor;
				IDataSource parentItem = null;

                m_Context.NotifyEditorSaving();

                bool saveSuccess;
				// A new procedure has no parent yet, so its target has to be chosen.
				if (m_Context.Mode == ProcedureEditorMode.Creation)
				{
					using (var saveDialog = new SaveProcedureDialog())
					{
						if (saveDialog.ShowDialog(this) == DialogResult.OK)
						{
						    // Call Update() because some visual controls call pass focus back to the applicatoin window
						    // after the Ok button has been clicked, and pressing enter would do the save and
						    // close this editor without concluding the value transfer into the item.
						    Update();

							Cursor = Cursors.WaitCursor;
					    
							try
							{
						        // The procedure is saved in place under the chosen name; unlike
						        // Save As, no copy and no new transaction context are made.
						        parentItem = ItemCache.GetItem(saveDialog.SelectedDataSource) as IDataSource;

								// Check for data system privilege before saving a procedure
								AccessCheck.CheckPrivilege(parentItem, "CreateEWorkflow");
						        if (saveDialog.OverwriteExisting)
						        {
						            AccessCheck.CheckPrivilege(parentItem, "DeleteEWorkflow");
						        }

                                if (parentItem.Locked)
                                {
                                    MessageBox.Show(this, Properties.Resources.SaveEworkflowDataVaultLockedText, Properties.Resources.SaveEworkflowDataVaultLockedCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    // Each refusal returns false, so a close that started this
                                    // save is cancelled.
                                    return false;
                                }

						        if (!CheckTransactionState(saveDialog.SelectedDataSource, saveDialog.ProcedureName))
						        {
						            return false;
						        }

						        // The four-argument Save renames the procedure to the chosen name
						        // before saving it.
						        saveSuccess = Save(m_Context.Procedure, parentItem, saveDialog.ProcedureName, saveDialog.OverwriteExisting);
							}
							catch (MissingPrivilegeException exception)
							{
								MissingPrivilegeExceptionHandler.ReportMissingPrivilege(exception);
								return false;
							}
							catch (Exception exception)
							{
								ChromeleonExceptionHandler.ReportError(exception, Properties.Resources.SaveProcedureFailed);
								return false;
							}
						}
						else
						{
							// Cancelling the dialog counts as a failed save.
							return false;
						}
					}
				}
				else
				{
					try
					{
						// The existing parent is the target, and only the modify privilege is
						// checked.
						parentItem = m_Context.Procedure.Parent as IDataSource;

						// Check for data system privilege before saving a procedure
						AccessCheck.CheckPrivilege(parentItem, "ModifyEWorkflow");

						if (parentItem.Locked)
					    {
					        MessageBox.Show(this, Properties.Resources.SaveEworkflowDataVaultLockedText, Properties.Resources.SaveEworkflowDataVaultLockedCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return false;
					    }

					    if (!CheckTransactionState(m_Context.Procedure))
					    {
					        return false;
					    }

						// The name is unchanged and nothing is overwritten when saving in place.
						saveSuccess = Save(m_Context.Procedure, parentItem, false);
					}
					catch (MissingPrivilegeException exception)
					{
						MissingPrivilegeExceptionHandler.ReportMissingPrivilege(exception);
						return false;
					}
					catch (Exception exception)
					{
						ChromeleonExceptionHandler.ReportError(exception, Properties.Resources.SaveProcedureFailed);
                        s_Logger.Error(exception.Message, exception);
						return false;
					}
				}

				// Save has already reported its own failures, so there is just a plain false here.
				if (!saveSuccess)
				{
					return false;
				}

                m_Context.NotifyEditorSaved();

                // The change type is read before the mode switch below, so a first save is
                // reported as Added and later saves as Changed.
                var changeType = m_Context.Mode == ProcedureEditorMode.Creation
                                     ? ProcedureChangedType.Added
                                     : ProcedureChangedType.Changed;

                OnProcedureChanged(new ProcedureChangedEventArgs(m_Context.Procedure, this, changeType));

				if (m_Context.Mode == ProcedureEditorMode.Creation)
				{
					m_Context.Mode = ProcedureEditorMode.Modification;
				}
				// Resets the caption, removing the unsaved marker added by the constructor or by
				// OnSaveRequired.
				Text = string.Format(Properties.Resources.ProcedureEditorCaption, m_Context.Procedure.Name);

                return true;
			}
			finally
			{
				Cursor = currentCursor;
			}
		}

        /// <summary>
        /// Walks the control tree depth first and hands m_Context to each IProcedureControl. It
        /// descends only into containers that are not procedure controls themselves, so a procedure
        /// control's own children are left to that control.
        /// </summary>
        private void InitializeViews(Control parentCtrl)
        {
        	foreach (Control control in parentCtrl.Controls)
            {
				var procControl = control as IProcedureControl;
                if (procControl != null)
                {
                    procControl.Initialize(m_Context);
                }
                //procedure editor only have panel and secondlevel controls such as tabcontol
                //We call controls inside them
                if (control.Controls.Count > 0 && procControl == null)
                {
                    InitializeViews(control);
                }
            }
        }

        /// <summary>
        /// Returns false at the first procedure control whose ValidateView fails, searching depth
        /// first with the same descent rule as InitializeViews. It returns true when no controls
        /// are found.
        /// </summary>
        private static bool ValidateViews(Control parentCtrl)
        {
            var valid = true;
			foreach (Control control in parentCtrl.Controls)
			{
				var procControl = control as IProcedureControl;
				if (procControl != null)
				{
					valid = procControl.ValidateView();
					if (!valid)
					{
						break;
					}
				}
				if (control.Controls.Count > 0 && procControl == null)
				{
					// A failed nested result stops the outer loop too, so false passes straight up
					// to the top.
					valid = ValidateViews(control);
					if (!valid)
					{
						break;
					}
				}
			}
		    return valid;
		}

        /// <summary>
        /// Renames only when the names differ regardless of case. Example: proc "Run1" with
        /// itemName "RUN1" keeps "Run1", while itemName "Run2" renames it.
        /// </summary>
        private bool Save(IProcedure proc, IDataSource parentItem, string itemName, bool overwriteExisting)
        {
            // The new instance has been copied so set the changed name, if any. Although if we
            // are overwriting, we won't set it's name as that could change the ID of the
            // instance.
            if (!String.Equals(proc.Name, itemName, StringComparison.InvariantCultureIgnoreCase))
            {
                proc.Name = itemName;
            }

            return Save(proc, parentItem, overwriteExisting);
        }

        /// <summary>
        /// With a null parent nothing is committed and true is returned. Otherwise it authorizes,
        /// optionally deletes the existing procedure of the same name in a separate transaction,
        /// attaches proc to parentItem and commits the editor's head transaction. Every failure is
        /// reported here, so callers only see false.
        /// </summary>
        private bool Save(IProcedure proc, IDataSource parentItem, bool overwriteExisting)
        {
            if (parentItem == null)
            {
                return true;
            }

            CommittableTransaction headTransaction = null;
		    try
            {
                // The head transaction is the editor's current transaction, which holds every
                // uncommitted edit made to proc.
                headTransaction = TransactionContext.Transaction as CommittableTransaction;

                // Example: Creation mode with overwrite gives CreateEWorkflow and DeleteEWorkflow;
                // Modification without overwrite gives only ModifyEWorkflow.
                var privilegeList = new List<string>
                    {
                        m_Context.Mode == ProcedureEditorMode.Creation ? "CreateEWorkflow" : "ModifyEWorkflow"
                    };
                if (overwriteExisting)
                {
                    privilegeList.Add("DeleteEWorkflow");
                }
                // Authorize privileges and obtain an authorization signature for the privilege applied to parentItem.
                var privAction = ContainedObjectsHelper.AuthorizeAndComment(parentItem, privilegeList, null);
                if (!privAction.IsAuthorized)
                {
                    return false;
                }

                if (overwriteExisting)
                {
                    IList<IProcedure> procedures = parentItem.Procedures;
                    // This match is an exact, case-sensitive name comparison, unlike the
                    // case-insensitive lookup in SaveProcedureAs.
                    var existingProc = procedures.FirstOrDefault(procedure => procedure.Name.Equals(proc.Name));

                    if (existingProc != null)
                    {
                        var transactionContext = ItemCache.TransactionContext as MultiTransactionContext;
                        // StartsTransaction behavior lets the deletion run in its own context.
                        var newContext = new DataItemTransactionContext(existingProc, true, DataItemTransactionContext.LockingBehavior.StartsTransaction);
                        try
                        {
                            // For the old procedure, add its existing transaction context to the current multi context as a sub-context
                            transactionContext.AddSubTransactionContext(newContext);
                            newContext.Transaction = new System.Transactions.CommittableTransaction(TimeSpan.MaxValue);

                            existingProc.Delete();

                            var committableNewTran = (newContext.Transaction as CommittableTransaction);

                            if (!String.IsNullOrEmpty(privAction.Comment))
                            {
                                TransactionHelper.SetTransactionComment(committableNewTran, privAction.Comment);
                            }

                            // The deletion is committed on its own, so it stands even if the head
                            // transaction commit below does not succeed.
                            committableNewTran.Commit();
                        }
                        catch (Exception exception)
                        {
                            // Wrapped with the overwrite-failed text; the outer catch reports it
                            // and returns false.
                            throw new Exception(Properties.Resources.OverwriteFailed, exception);
                        }
                        finally
                        {
                            // The temporary context is always removed from the multi context,
                            // whether the deletion worked or not.
                            transactionContext.RemoveSubTransactionContext(newContext);
                        }
                    }
                }

                // Add a the new procedure if the parent is different from the saving item
                if (proc.Parent != parentItem)
                {
                    // Setting the parent adds the procedure to the data source within the head
                    // transaction.
                    proc.Parent = parentItem;
                }

                // Set transaction comment here after all the items have been created because
                // setting the comment before creating items causes trouble
                if (!String.IsNullOrEmpty(privAction.Comment))
                {
                    TransactionHelper.SetTransactionComment(headTransaction, privAction.Comment);
                }

                // The result is judged by the transaction status rather than by an exception, so a
                // commit that does not end in Committed returns false.
                TransactionHelper.CommitNoRollback(headTransaction);
                if (headTransaction.TransactionInformation.Status == TransactionStatus.Committed)
                {
                    s_Logger.Info("Transaction successfully committed");
                    // Create a new transaction for future updates.
                    TransactionContext.Transaction = new System.Transactions.CommittableTransaction(TimeSpan.MaxValue);
                    s_Logger.Info("eWorkflow successfully saved");

                    ClearMessageBar();
                }
                else
                {
                    s_Logger.Error("Transaction was not committed");
                    return false;
                }
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception, Properties.Resources.SaveProcedureFailed);
                s_Logger.Error(exception.Message, exception);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The Conditional attribute removes every call to this method unless the PushProcedures
        /// symbol is defined where it is called. Each target is a controller vault URL with the
        /// procedure's last URL segment added to its path; for example, a vault path "/v1" and a
        /// source ending in "proc1" give "/v1/proc1".
        /// </summary>
        [Conditional("PushProcedures")]
        private void  ScheduleCopyTask(IProcedure procedure)
        {
            var sourceUri = procedure.Url;

            var dataVaultBindingList = new DataVaultBindingList();

            IList<Uri> controllerVaultsUris=new List<Uri>();

            foreach (var vault in dataVaultBindingList.Where(vault => vault.IsControllerVault))
            {
                var targetItem = new UriBuilder(vault.Url);
                targetItem.Path = targetItem.Path + "/" + sourceUri.Segments.Last();
                controllerVaultsUris.Add(targetItem.Uri);
            }

            try
            {
                m_ConsoleSchedulerAccess.Copy(sourceUri, controllerVaultsUris.ToArray());
            }
            catch (CreateCopyTaskFailedException createTaskFailedException)
            {
                var text = string.Format(CultureInfo.CurrentCulture,
                                         "{0} ->  [",
                                         createTaskFailedException.SourceUri);
                // Builds "source ->  [a,b,]"; the Replace below trims the last comma to give
                // "[a,b]", and with no targets the text ends in "[]".
                text = createTaskFailedException.TargetUris.Aggregate(text,
                                                                      (current, targetItem) => current + targetItem + ",");
                text+= "]";
                text = text.Replace(",]","]");
                MessageBox.Show(string.Format(CultureInfo.CurrentCulture,"Failed to create a copy task. {0}", text));
            }
        }

        /// <summary>
        /// Gets the IProcedureControl assigned to the given TabPageAdv. NULL if
        /// no IProcedureControl was found.
        /// </summary>
        /// <param name="control"></param>
        private static IProcedureControl GetProcedureControl(Control control)
        {
            IProcedureControl ctrl = null;

			ctrl = control as IProcedureControl;
			if (ctrl != null)
			{
				return ctrl;
			}

            foreach (Control subCtrl in control.Controls)
            {
                ctrl = GetProcedureControl(subCtrl);
                if (ctrl != null)
                {
                    return ctrl;
                }
            }

            return ctrl;
        }

        #region Event Handlers

        /// <summary>
        /// KeyPreview is on, so F5 reaches the form even while a child control has focus.
        /// </summary>
        private void OnProcedureEditorKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5 && m_Context != null)
            {
                var current = Cursor.Current;
                try
                {
                    Cursor.Current = Cursors.WaitCursor;
                    // This reload does not touch the transaction, unlike the reload link in the
                    // stale message.
                    m_Context.ReloadProcedure();
                }
                finally
                {
                    Cursor.Current = current;
                }
            }
        }

        /// <summary>
        /// Reacts only to the reload link of the current stale message. It rolls back the editor's
        /// transaction, discarding uncommitted edits, reloads the procedure and opens a new
        /// transaction.
        /// </summary>
        private void OnMessageBarControllerNotificationLinkClicked(object sender, NotificationLinkClickedEventArgs e)
        {
            if (e.LinkId == ReloadLinkId && e.MessageId == m_StaleMessage)
            {
                ClearMessageBar();
                // reload the procedure
                if (TransactionContext != null && TransactionContext.Transaction != null)
                {
                    try
                    {
                        m_Context.NotifyProcedureChanging();
                        TransactionContext.Transaction.Rollback();
                        m_Context.ReloadProcedure();
                        TransactionContext.Transaction = new System.Transactions.CommittableTransaction(TimeSpan.MaxValue);
                        Text = string.Format(Properties.Resources.ProcedureEditorCaption, m_Context.Procedure.Name);
                    }
                    finally
                    {
                        // The changed notice is in the finally block, so listeners that got
                        // NotifyProcedureChanging are told again even if the reload throws.
                        m_Context.NotifyProcedureChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Raised by the active transaction context. Each kind of message is added at most once
        /// while it is shown, and the save icon shows a warning until ClearMessageBar runs after a
        /// successful commit or a reload.
        /// </summary>
        private void OnTransactionContextLockingChanged(object sender, LockingChangedEventArgs e)
        {
            if (e.Status.CurrentState == TransactionLockStates.LockedByOtherInstance)
            {
                if (!m_MessageBarController.ContainsMessage(m_LockMessage))
                {
                    var locktext = string.Format(Properties.Resources.WorkflowLockedMessage,
                        e.Status.OtherInstance.UserName, e.Status.OtherInstance.HostName.ToUpper());
                    m_LockMessage = m_MessageBarController.AddMessage(locktext);

                    // Set to an exclaimation point image to indicate that the data could will not commit
                    m_SaveMenuItem.Image = Properties.Resources.Save_Warning_16x16;
                }
            }
            else if (e.Status.CurrentState == TransactionLockStates.StaleData)
            {
                if (!m_MessageBarController.ContainsMessage(m_StaleMessage))
                {
                    // The link id lets the message bar report clicks back with ReloadLinkId.
                    var link = string.Format(@"<link id={0}>{1}</link>", ReloadLinkId, Properties.Resources.ClickHereToReloadMessage);
                    var messageText = string.Format(Properties.Resources.WorkflowStaleMessage, link);
                    m_StaleMessage = m_MessageBarController.AddMessage(messageText);

                    // Set to an exclaimation point image to indicate that the data could will not commit
                    m_SaveMenuItem.Image = Properties.Resources.Save_Warning_16x16;
                }
            }
        }

        private void OnHelpItemClick(object sender, EventArgs e)
        {
            // Each tab page is expected to hold an IProcedureControl, because its TopicId is read
            // without a null check.
            var selectedTabItem = m_TabControl.SelectedTab;
            if (selectedTabItem != null)
            {
                var selectedProcedureCtrl = GetProcedureControl(selectedTabItem);

                m_HelpManager.DisplayTopicId(this, selectedProcedureCtrl.TopicId);
            }
        }

        /// <summary>
        /// Only Modification mode adds the modified marker; Creation mode already shows the
        /// asterisk from the constructor.
        /// </summary>
        private void OnSaveRequired(object sender, EventArgs e)
        {
            if (m_Context.Mode == ProcedureEditorMode.Modification)
            {
                var procedureEditorCaption = string.Format(Properties.Resources.ProcedureEditorCaption, m_Context.Procedure.Name);
                Text = string.Format("{0} {1}", procedureEditorCaption, Properties.Resources.ModifiedCaptionInformation);
            }
        }

        /// <summary>
        /// Runs after closing was allowed. Whatever was committed has already been replaced by a
        /// new transaction, so the rollback discards only unsaved edits. Rollback errors are
        /// logged, and the sub-context is removed either way.
        /// </summary>
        private void OnProcedureEditorFormClosed(object sender, FormClosedEventArgs e)
        {
            var transaction = TransactionContext.Transaction as CommittableTransaction;
            try
            {
                transaction.Rollback();
            }
            catch (Exception exception)
            {
                s_Logger.Error(exception.Message, exception);
            }
            finally
            {
                if (TransactionContext != null)
                {
                    var transactionContext = ItemCache.TransactionContext as MultiTransactionContext;
                    transactionContext.RemoveSubTransactionContext(TransactionContext);
                }
            }
        }

        /// <summary>
        /// The context can veto the close first. If edits are pending or a view is invalid, Yes
        /// validates again and saves, cancelling the close if either fails; No closes without
        /// saving; Cancel keeps the editor open. NotifyEditorCleanUp runs only when the close goes
        /// ahead.
        /// </summary>
        private void OnProcedureEditorFormClosing(object sender, FormClosingEventArgs e)
        {
            if (!m_Context.NotifyEditorClosing())
            {
                e.Cancel = true;
                return;
            }

            // Invalid views also bring up the prompt, even when the context reports no pending
            // save.
            var valid = ValidateViews(this);
            // if the procedure has been changed, bring up the save changes dialogue
		    if (m_Context.RequireSave || !valid)
		    {
                var result = MessageBox.Show(this, Properties.Resources.WorkflowModified,
                                             Properties.Resources.WorkflowModifiedCaption, MessageBoxButtons.YesNoCancel,
                                             MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

                if (result == DialogResult.Yes)
                {
                    if (ValidateViews(this))
                    {
                        if (!SaveProcedure())
                        {
                            e.Cancel = true;
                            return;
                        }
                    }
                    else
                    {
                        MessageBox.Show(this, Properties.Resources.WorkflowValidationSaveFailed,
                                                            Properties.Resources.WorkflowValidationSaveFailedCaption,
                                                            MessageBoxButtons.OK);
                        e.Cancel = true;
                        return;
                    }

                }
			    else if (result == DialogResult.No)
				{
					e.Cancel = false;
				}
                else if (result == DialogResult.Cancel)
				{
                    e.Cancel = true;
                    return;
				}
			}
			m_Context.NotifyEditorCleanUp();
		}

    	/// <summary>
    	/// Validation runs before any save; SaveProcedure reports its own failures, so its result
    	/// is not needed here.
    	/// </summary>
    	private void OnSaveToolStripMenuItemClick(object sender, EventArgs e)
    	{
			if (ValidateViews(this))
			{
				// Call Update() because some visual controls call pass focus back to the applicatoin window
				// after the Ok button has been clicked, and pressing enter would do the save and
				// close this editor without concluding the value transfer into the item.
				Update();

				SaveProcedure();
			}
			else
			{
				MessageBox.Show(Properties.Resources.WorkflowValidationSaveFailed,
						Properties.Resources.WorkflowValidationSaveFailedCaption,
						MessageBoxButtons.OK);
			}
    	}

		/// <summary>
		/// A procedure that already has a parent goes through Save As; one without a parent goes
		/// through SaveProcedure, which in Creation mode asks for a target.
		/// </summary>
		private void OnSaveAsToolStripMenuItemClick(object sender, EventArgs e)
		{
			if (ValidateViews(this))
			{
				// Call Update() because some visual controls call pass focus back to the applicatoin window
				// after the Ok button has been clicked, and pressing enter would do the save and
				// close this editor without concluding the value transfer into the item.
				Update();

				// If this is a node in Data storage then use save as
				if (m_Context.Procedure.Parent != null)
				{
					SaveProcedureAs();
				}
				else
				{
					// The user is opening an Template file or a brand new procedure
					SaveProcedure();
				}

			}
			else
			{
				MessageBox.Show(Properties.Resources.WorkflowValidationSaveFailed,
						Properties.Resources.WorkflowValidationSaveFailedCaption,
						MessageBoxButtons.OK);
			}
		}

        #endregion // Event Handlers

        /// <summary>
        /// Moves the LockingChanged handler from the old context to the new one, so only the active
        /// context can add lock or stale messages. Assigning the same instance does nothing, and
        /// null is accepted.
        /// </summary>
        private DataItemTransactionContext TransactionContext
        {
            get {return m_TransactionContext;}
            set
            {
                if( m_TransactionContext != value)
                {
                    if( m_TransactionContext != null)
                    {
                        m_TransactionContext.LockingChanged -= OnTransactionContextLockingChanged;
                    }
                    m_TransactionContext = value;
                    if( m_TransactionContext != null)
                    {
                        m_TransactionContext.LockingChanged += OnTransactionContextLockingChanged;
                    }
                }
            }
        }

        #region Overrides

        /// <summary>
        /// The views get the editor context only once the form loads, after the constructor has
        /// finished creating m_Context.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            InitializeViews(this);
        }

        /// <summary>
        /// Stores the current location and size under the keys that ApplyViewSettings reads the
        /// next time an editor is built.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            var viewSetting = new ViewSettings();
            viewSetting.Location = base.Location;
            viewSetting.WindowSize = base.Size;

            CmConfiguration.TryWriteUserSetting(
                                ProcedureEditorSectionName,
                                ProcedureEditorViewSettingName,
                                viewSetting);

            base.OnClosing(e);
        }
       
        /// <summary>
        /// Besides the designer components, this unsubscribes from the context, disposes the
        /// instruments associated with the procedure's sequence definition, and then disposes the
        /// context.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
				components.Dispose();
			}
            if (disposing && m_Context != null)
            {
                m_Context.ProcedureSaveRequired -= OnSaveRequired;
                //To make sure the seq instr objects are freed off too
                if (m_Context.Procedure != null)
                {
                    foreach (var instrument in m_Context.Procedure.SequenceDefinition.AssociatedInstruments)
                    {
                        instrument.Dispose();
                    }
                }
                m_Context.Dispose();
            }

			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcedureEditor));
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.m_FileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_SaveMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_SaveAsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_HelpItem = new System.Windows.Forms.ToolStripMenuItem();
			this.m_SequenceGeneralPage = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.m_SequenceGeneralCtrl = new Mivotor.Chromeleon.VisualComponents.Procedures.SequenceGeneralCtrl();
			this.m_SequenceLayoutPage = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.m_SequenceLayout = new Mivotor.Chromeleon.VisualComponents.Procedures.SequenceLayoutCtrl();
			this.m_ProcedureGeneralPage = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
			this.m_ProcedureGeneralCtrl = new Mivotor.Chromeleon.VisualComponents.Procedures.ProcedureGeneralCtrl();
			this.m_TabControl = new Syncfusion.Windows.Forms.Tools.TabControlAdv();
			this.m_Process = new System.Diagnostics.Process();
			this.m_MessageBar = new Mivotor.Common.Controls.MessageBar();
			this.menuStrip1.SuspendLayout();
			this.m_SequenceGeneralPage.SuspendLayout();
			this.m_SequenceLayoutPage.SuspendLayout();
			this.m_ProcedureGeneralPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_TabControl)).BeginInit();
			this.m_TabControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_FileMenuItem,
            this.m_HelpItem});
			resources.ApplyResources(this.menuStrip1, "menuStrip1");
			this.menuStrip1.Name = "menuStrip1";
			// 
			// m_FileMenuItem
			// 
			this.m_FileMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_SaveMenuItem,
            this.m_SaveAsMenuItem});
			this.m_FileMenuItem.Name = "m_FileMenuItem";
			resources.ApplyResources(this.m_FileMenuItem, "m_FileMenuItem");
			// 
			// m_SaveMenuItem
			// 
			this.m_SaveMenuItem.Image = global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Save_16x16;
			this.m_SaveMenuItem.Name = "m_SaveMenuItem";
			resources.ApplyResources(this.m_SaveMenuItem, "m_SaveMenuItem");
			this.m_SaveMenuItem.Click += OnSaveToolStripMenuItemClick;
			// 
			// m_SaveAsMenuItem
			// 
			this.m_SaveAsMenuItem.Image = global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Save_16x16;
			this.m_SaveAsMenuItem.Name = "m_SaveAsMenuItem";
			resources.ApplyResources(this.m_SaveAsMenuItem, "m_SaveAsMenuItem");
			this.m_SaveAsMenuItem.Click += OnSaveAsToolStripMenuItemClick;
			// 
			// m_HelpItem
			// 
			this.m_HelpItem.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.m_HelpItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.m_HelpItem.Image = global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.Help;
			this.m_HelpItem.Name = "m_HelpItem";
			resources.ApplyResources(this.m_HelpItem, "m_HelpItem");
			this.m_HelpItem.Click += OnHelpItemClick;
			// 
			// m_SequenceGeneralPage
			// 
			this.m_SequenceGeneralPage.Controls.Add(this.m_SequenceGeneralCtrl);
			this.m_SequenceGeneralPage.Image = null;
			this.m_SequenceGeneralPage.ImageSize = new System.Drawing.Size(16, 16);
			resources.ApplyResources(this.m_SequenceGeneralPage, "m_SequenceGeneralPage");
			this.m_SequenceGeneralPage.Name = "m_SequenceGeneralPage";
			this.m_SequenceGeneralPage.ShowCloseButton = true;
			this.m_SequenceGeneralPage.ThemesEnabled = true;
			// 
			// m_SequenceGeneralCtrl
			// 
			resources.ApplyResources(this.m_SequenceGeneralCtrl, "m_SequenceGeneralCtrl");
			this.m_SequenceGeneralCtrl.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
			this.m_SequenceGeneralCtrl.BackColor = System.Drawing.Color.Transparent;
			this.m_SequenceGeneralCtrl.Name = "m_SequenceGeneralCtrl";
			// 
			// m_SequenceLayoutPage
			// 
			this.m_SequenceLayoutPage.BackColor = System.Drawing.SystemColors.Control;
			this.m_SequenceLayoutPage.Controls.Add(this.m_SequenceLayout);
			this.m_SequenceLayoutPage.Image = null;
			this.m_SequenceLayoutPage.ImageSize = new System.Drawing.Size(16, 16);
			resources.ApplyResources(this.m_SequenceLayoutPage, "m_SequenceLayoutPage");
			this.m_SequenceLayoutPage.Name = "m_SequenceLayoutPage";
			this.m_SequenceLayoutPage.ShowCloseButton = true;
			this.m_SequenceLayoutPage.ThemesEnabled = true;
			// 
			// m_SequenceLayout
			// 
			this.m_SequenceLayout.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.m_SequenceLayout, "m_SequenceLayout");
			this.m_SequenceLayout.Name = "m_SequenceLayout";
			// 
			// m_ProcedureGeneralPage
			// 
			this.m_ProcedureGeneralPage.BackColor = System.Drawing.Color.Transparent;
			this.m_ProcedureGeneralPage.Controls.Add(this.m_ProcedureGeneralCtrl);
			this.m_ProcedureGeneralPage.Image = null;
			this.m_ProcedureGeneralPage.ImageSize = new System.Drawing.Size(16, 16);
			resources.ApplyResources(this.m_ProcedureGeneralPage, "m_ProcedureGeneralPage");
			this.m_ProcedureGeneralPage.Name = "m_ProcedureGeneralPage";
			this.m_ProcedureGeneralPage.ShowCloseButton = true;
			this.m_ProcedureGeneralPage.ThemesEnabled = true;
			// 
			// m_ProcedureGeneralCtrl
			// 
			resources.ApplyResources(this.m_ProcedureGeneralCtrl, "m_ProcedureGeneralCtrl");
			this.m_ProcedureGeneralCtrl.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
			this.m_ProcedureGeneralCtrl.BackColor = System.Drawing.Color.Transparent;
			this.m_ProcedureGeneralCtrl.Name = "m_ProcedureGeneralCtrl";
			// 
			// m_TabControl
			// 
			resources.ApplyResources(this.m_TabControl, "m_TabControl");
			this.m_TabControl.Controls.Add(this.m_ProcedureGeneralPage);
			this.m_TabControl.Controls.Add(this.m_SequenceGeneralPage);
			this.m_TabControl.Controls.Add(this.m_SequenceLayoutPage);
			this.m_TabControl.HotTrack = true;
			this.m_TabControl.Name = "m_TabControl";
			this.m_TabControl.TabPanelBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(199)))), ((int)(((byte)(216)))), ((int)(((byte)(237)))));
			this.m_TabControl.TabStyle = typeof(Syncfusion.Windows.Forms.Tools.TabRendererOffice2007);
			this.m_TabControl.ThemesEnabled = true;
			// 
			// m_Process
			// 
			this.m_Process.EnableRaisingEvents = true;
			this.m_Process.StartInfo.Domain = global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.String1;
			this.m_Process.StartInfo.LoadUserProfile = false;
			this.m_Process.StartInfo.Password = null;
			this.m_Process.StartInfo.StandardErrorEncoding = null;
			this.m_Process.StartInfo.StandardOutputEncoding = null;
			this.m_Process.StartInfo.UserName = global::Mivotor.Chromeleon.VisualComponents.Procedures.Properties.Resources.String1;
			this.m_Process.SynchronizingObject = this;
			// 
			// m_MessageBar
			// 
			this.m_MessageBar.AutoHeight = true;
			this.m_MessageBar.AutoHideOnResponse = true;
			resources.ApplyResources(this.m_MessageBar, "m_MessageBar");
			this.m_MessageBar.AutoShowOnNewMessage = true;
			this.m_MessageBar.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_MessageBar.Message = null;
			this.m_MessageBar.Name = "m_MessageBar";
			this.m_MessageBar.SlideEffect = true;
			// 
			// ProcedureEditor
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_TabControl);
			this.Controls.Add(this.m_MessageBar);
			this.Controls.Add(this.menuStrip1);
			this.DoubleBuffered = true;
			this.HelpButton = true;
			this.KeyPreview = true;
			this.Name = "ProcedureEditor";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.UseOffice2007SchemeBackColor = true;
			this.KeyDown += OnProcedureEditorKeyDown;
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.m_SequenceGeneralPage.ResumeLayout(false);
			this.m_SequenceLayoutPage.ResumeLayout(false);
			this.m_ProcedureGeneralPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_TabControl)).EndInit();
			this.m_TabControl.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

        #endregion

		private MenuStrip menuStrip1;
        private Syncfusion.Windows.Forms.Tools.TabPageAdv m_SequenceGeneralPage;
        private Syncfusion.Windows.Forms.Tools.TabPageAdv m_SequenceLayoutPage;
        private Syncfusion.Windows.Forms.Tools.TabPageAdv m_ProcedureGeneralPage;
        /// <summary>
        /// Its SelectedTab decides which help topic OnHelpItemClick shows.
        /// </summary>
        private Syncfusion.Windows.Forms.Tools.TabControlAdv m_TabControl;
        private ToolStripMenuItem m_FileMenuItem;
        /// <summary>
        /// Its image switches to the warning icon on lock or stale notices and back to normal in
        /// ClearMessageBar.
        /// </summary>
        private ToolStripMenuItem m_SaveMenuItem;
        private SequenceLayoutCtrl m_SequenceLayout;
        private System.Diagnostics.Process m_Process;
        private ProcedureGeneralCtrl m_ProcedureGeneralCtrl;
        private SequenceGeneralCtrl m_SequenceGeneralCtrl;
        private ToolStripMenuItem m_SaveAsMenuItem;
        private ToolStripMenuItem m_HelpItem;
        /// <summary>
        /// Shown and cleared only through m_MessageBarController.
        /// </summary>
        private MessageBar m_MessageBar;
    }
}
