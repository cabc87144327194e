using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.LicenseManagement.Stubs;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Xunit;

namespace Mivotor.Chromeleon.SequenceEditorControl.Tests
{
    /// <summary>
    /// The sequence editor (038) on a data vault of the tests (under xvfb), in the Studio (021) as it opens a sequence's
    /// injections: rows inserted and a column filled with the editor's ribbon, saved with the Studio's save button and read
    /// back by another client; a fill undone with the Studio's undo button.
    /// </summary>
    public class SequenceEditorTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();

        public SequenceEditorTests()
        {
            // the licence client the program finds after logon: it grants no feature (no instrument control here)
            m_Vault.AddService<ILicenseClient>(LicenseClientStub.NoFeatures);
        }

        public void Dispose()
        {
            m_Vault.Dispose();
        }

        /// <summary>The sequence "Run 1" with the injections "Blank" (comment "Run A") and "Sample" (no comment).</summary>
        private Uri CreateSequence()
        {
            using (m_Vault.OpenCache())
            {
                ISequence sequence;
                using (var scope = new CacheTransactionScope())
                {
                    sequence = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                    new Injection("Blank", sequence).Comment.Value = "Run A";
                    new Injection("Sample", sequence);
                    scope.Complete();
                }
                return sequence.Url;
            }
        }

        private static void Pump()
        {
            for (int i = 0; i < 20; i++)
                Application.DoEvents();
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Clicks the item with the mouse at its middle (at <paramref name="across"/> of its width): the point lies in
        /// its strip's window as it shows on screen, inside every parent, and the strip takes the click there.
        /// </summary>
        private static void ClickAsShown(ToolStripItem item, double across)
        {
            ToolStrip strip = item.Owner;
            Pump();
            var point = new System.Drawing.Point(item.Bounds.Left + (int)(item.Bounds.Width * across), item.Bounds.Top + item.Bounds.Height / 2);
            for (Control shown = strip; shown != null; shown = shown.Parent)
            {
                Assert.True(shown.Visible && shown.RectangleToScreen(shown.ClientRectangle).Contains(strip.PointToScreen(point)),
                    "'" + item.Text + "' does not show: it lies outside " + shown.GetType().Name + " " + shown.RectangleToScreen(shown.ClientRectangle));
            }
            foreach (string handler in new[] { "OnMouseMove", "OnMouseDown", "OnMouseUp" })
            {
                typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(strip, new object[] { new MouseEventArgs(handler == "OnMouseMove" ? MouseButtons.None : MouseButtons.Left, handler == "OnMouseUp" ? 1 : 0, point.X, point.Y, 0) });
            }
            Pump();
        }

        private static string[] Comments(ISequence sequence)
        {
            return sequence.Injections.Cast<IInjection>().Select(injection => injection.Comment.Value ?? string.Empty).ToArray();
        }

        /// <summary>Answers the next dialog the program shows modally by clicking its button of that name.</summary>
        private static void ClickWhenShown(string buttonName)
        {
            EventHandler click = null;
            click = (sender, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal);
                Control[] buttons = dialog == null ? new Control[0] : dialog.Controls.Find(buttonName, true);
                if (buttons.Length == 0)
                    return;
                Application.Idle -= click;
                ((Button)buttons[0]).PerformClick();
            };
            Application.Idle += click;
        }

        /// <summary>
        /// Opens the sequence as the Studio opens a sequence's injections (FrameUriHandler): the window shown, the
        /// category of the sequence editor selected, the editor made the active object as the user's click into it does.
        /// </summary>
        private static SequenceEditorViewControl OpenEditor(ISequence sequence, out FrameInfo frame, out object ribbon)
        {
            frame = FrameManager.OpenFrame(sequence);
            frame.ActivateFrame();
            Pump();
            frame.SelectActiveCategory("SequenceEditor");
            Pump();
            var category = (InjectionListPresentationCategory)frame.Environment.ActiveCategory;
            var presentation = frame.Environment.Objects.OfType<SequenceEditorPresentationObject>().Single();
            // the user clicks into the editor: its box makes it the active object (ObjectBox_Enter)
            frame.Environment.ActiveObject = presentation;
            Pump();
            var view = (Control)typeof(SequenceEditorPresentationObject)
                .GetProperty("SequenceEditorView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(presentation);
            var editor = Field<SequenceEditorViewControl>(view, "m_SequenceEditorPresentationControl");
            Assert.Same(sequence, editor.Sequence);
            ribbon = Field<object>(category, "m_SequenceEditorRibbon");
            return editor;
        }

        /// <summary>The comment column filled down from <paramref name="from"/>'s cell with the ribbon's fill button.</summary>
        private static void FillCommentsFrom(SequenceEditorViewControl editor, object ribbon, IInjection from)
        {
            var table = editor.GroupingGrid.Table;
            int row = table.UnsortedRecords.Single(record => record.GetData() == from).GetRowIndex();
            int col = editor.GroupingGrid.TableDescriptor.NameToColIndex("Comment");
            Assert.True(col > 0, "the editor shows no comment column");
            // the user clicks the cell: it becomes the current cell, nothing stays selected
            editor.GroupingGrid.TableControl.Selections.Clear();
            editor.GroupingGrid.TableControl.CurrentCell.MoveTo(row, col);
            Field<ToolStripButton>(ribbon, "m_ButtonFillDown").PerformClick();
            Pump();
        }

        [Fact]
        public void TheEditorInsertsInjectionsFillsAColumnAndSaves()
        {
            Uri sequenceUrl = CreateSequence();
            using (m_Vault.OpenCache())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                try
                {
                    FrameInfo frame;
                    object ribbon;
                    SequenceEditorViewControl editor = OpenEditor(sequence, out frame, out ribbon);

                    IInjection blank = sequence.Injections[0], sample = sequence.Injections[1];
                    // two rows inserted with the ribbon's insert button (at the top: nothing is selected)
                    Field<ToolStripSplitButton>(ribbon, "m_SplitButtonInsertRows").PerformButtonClick();
                    Field<ToolStripSplitButton>(ribbon, "m_SplitButtonInsertRows").PerformButtonClick();
                    Pump();
                    Assert.Equal(4, sequence.Injections.Count);
                    Assert.Equal(new[] { blank, sample }, sequence.Injections.Cast<IInjection>().Skip(2));

                    string[] before = Comments(sequence);
                    FillCommentsFrom(editor, ribbon, blank);
                    Assert.Equal(string.Empty, before[3]);
                    Assert.Equal(new[] { before[0], before[1], "Run A", "Run A" }, Comments(sequence));

                    // saved with the Studio's save button (its save dialog confirmed)
                    ClickWhenShown("buttonAdvOk");
                    Field<ToolStripButton>(frame.Window, "m_SaveButton").PerformClick();
                    Pump();
                }
                finally
                {
                    // closed while the cache is open (outside it the Studio refuses to close)
                    FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
                }
            }

            // another client reads the saved sequence back: four injections, the filled comments
            using (m_Vault.OpenCache())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                Assert.Equal(4, sequence.Injections.Count);
                Assert.Equal(new[] { "Run A", "Run A" }, Comments(sequence).Skip(2));
            }
        }

        [Fact]
        public void SaveSequenceAsInTheStudio_OpensTheCopyInItsOwnFrameOnTheInjectionList()
        {
            Uri sequenceUrl = CreateSequence();
            using (m_Vault.OpenCache())
            {
                try
                {
                    FrameInfo frame;
                    object ribbon;
                    OpenEditor(ItemCache.GetItem<ISequence>(sequenceUrl), out frame, out ribbon);
                    // the picker that asks for the copy's place gets its name
                    EventHandler answer = null;
                    answer = (sender, e) =>
                    {
                        var picker = Application.OpenForms.OfType<UserInterface.CommonControls.ObjectPicker.ObjectPickerDialog>().FirstOrDefault(form => form.Visible);
                        if (picker == null)
                            return;
                        Application.Idle -= answer;
                        Field<TextBox>(picker, "m_Name").Text = "Run 1 copy";
                        Field<Button>(picker, "m_PickButton").PerformClick();
                    };
                    Application.Idle += answer;

                    // the Studio's office menu opened with its button, Save's arrow and Save Sequence As clicked where they show
                    var menu = Field<Syncfusion.Windows.Forms.Tools.RibbonControlAdv>(frame.Window, "ribbonControlAdv").OfficeMenu;
                    ClickAsShown(menu.OwnerItem, 0.5);
                    var save = (ToolStripSplitButton)menu.MainPanel.Items["officeSplitButtonSave"];
                    ClickAsShown(save, 1 - save.DropDownButtonWidth / 2.0 / save.Width);
                    ClickAsShown(save.DropDownItems["officeButtonSaveAsSequence"], 0.5);
                    Pump();

                    FrameInfo copy = FrameManager.OpenFrames.Single();
                    Assert.Equal("Run 1 copy", new DataPresentationContextHelper(copy.Environment.Context).CurrentSequence.Name);
                    Assert.Equal("SequenceEditor", copy.Environment.ActiveCategory.ObjectTypeID);
                }
                finally
                {
                    FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
                }
            }
        }

        [Fact]
        public void PastingOneInjectionOverTwoRows_TheLastLocked_OverwritesTheFirstRow()
        {
            Uri sequenceUrl;
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var created = new Sequence("Run 1", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                foreach (string name in new[] { "Blank", "Sample", "Standard", "Check" })
                    new Injection(name, created);
                created.Injections[3].SingleInjectionLocked = true;
                scope.Complete();
                sequenceUrl = created.Url;
            }
            using (m_Vault.OpenCache())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                try
                {
                    FrameInfo frame;
                    object ribbon;
                    SequenceEditorViewControl editor = OpenEditor(sequence, out frame, out ribbon);
                    var table = editor.GroupingGrid.Table;
                    Func<int, int> row = index => table.UnsortedRecords.Single(record => record.GetData() == sequence.Injections[index]).GetRowIndex();

                    // "Blank" copied; the rows of "Standard" and the locked "Check" selected; pasted (the paste that deletes surplus rows)
                    editor.GroupingGrid.TableControl.Selections.Clear();
                    editor.GroupingGrid.TableControl.Selections.SelectRange(Syncfusion.Windows.Forms.Grid.GridRangeInfo.Rows(row(2), row(3)), true);
                    typeof(SequenceEditorViewControl).Assembly.GetType("Mivotor.Chromeleon.SequenceEditorControl.CopyPasteMixin")
                        .GetMethod("PasteWithDelete", BindingFlags.Static | BindingFlags.NonPublic)
                        .Invoke(null, new object[] { editor, new[] { sequence.Injections[0].Url }, false, false, (Action)(() => { }), (Action<ISequence>)(s => { }) });

                    Assert.Equal(new[] { "Blank", "Sample", "Blank", "Check" }, sequence.Injections.Cast<IInjection>().Select(injection => injection.Name));

                    // saved with the Studio's save button (its save dialog confirmed)
                    ClickWhenShown("buttonAdvOk");
                    Field<ToolStripButton>(frame.Window, "m_SaveButton").PerformClick();
                    Pump();
                }
                finally
                {
                    FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
                }
            }

            // another client reads the pasted-over row back; the overwritten injection is gone
            using (m_Vault.OpenCache())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                Assert.Equal(new[] { "Blank", "Sample", "Blank", "Check" }, sequence.Injections.Cast<IInjection>().Select(injection => injection.Name));
            }
        }

        /// <summary>
        /// Refreshes posted one after another from a worker (as the sequence's change notifications post them) each run on
        /// the editor's thread, however soon that thread takes the first one.
        /// </summary>
        [Fact]
        public void RefreshesPostedFromAWorker_EachRunOnTheEditorsThread()
        {
            using (var control = new Control())
            {
                control.CreateControl();
                Type type = typeof(SequenceEditorViewControl).Assembly.GetType("Mivotor.Chromeleon.SequenceEditorControl.AsyncInvoker");
                object invoker = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { control }, null);
                MethodInfo post = type.GetMethod("Post");
                object refreshView = Enum.ToObject(type.GetNestedType("ActionId"), 0);
                const int posts = 2000;
                int ran = 0, waited = 0;
                var worker = new System.Threading.Thread(() =>
                {
                    for (int i = 1; i <= posts; i++)
                    {
                        post.Invoke(invoker, new[] { refreshView, (Action)(() => ran++) });
                        if (!System.Threading.SpinWait.SpinUntil(() => System.Threading.Volatile.Read(ref ran) == i, 5000))
                            break;
                        waited = i;
                    }
                });
                worker.Start();
                while (worker.IsAlive)
                    Application.DoEvents();
                Assert.Equal(posts, waited);
            }
        }

        [Fact]
        public void UndoRestoresAFilledColumn()
        {
            Uri sequenceUrl = CreateSequence();
            using (m_Vault.OpenCache())
            {
                var sequence = ItemCache.GetItem<ISequence>(sequenceUrl);
                try
                {
                    FrameInfo frame;
                    object ribbon;
                    SequenceEditorViewControl editor = OpenEditor(sequence, out frame, out ribbon);
                    string[] before = Comments(sequence);
                    FillCommentsFrom(editor, ribbon, sequence.Injections[0]);
                    Assert.Equal(new[] { "Run A", "Run A" }, Comments(sequence));

                    // undone with the Studio's undo button: the column is as before the fill
                    Field<ToolStripButton>(frame.Window, "m_UndoButton").PerformClick();
                    Pump();
                    Assert.Equal(before, Comments(sequence));
                }
                finally
                {
                    FrameManager.CloseAllOpenFrames(CloseReason.ApplicationExitCall);
                }
            }
        }
    }
}
