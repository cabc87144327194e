// Stand-in for the drop-down cell of the Syncfusion grid (Syncfusion.Grid.Windows: GridDropDownCellModel, its
// renderer, the pop-up container and its button): the cell's button (or a click in the cell) opens a pop-up
// window below the cell holding the controls a derived renderer puts into its container; closing it tells the
// renderer (Done or Canceled) and the grid.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms
{
    /// <summary>A control shown in a pop-up that is told when the pop-up closes.</summary>
    public interface IPopupChild
    {
        void ChildClosing(IPopupChild childUI, Syncfusion.Windows.Forms.Grid.PopupCloseType popupCloseType);
    }
}

namespace Syncfusion.Windows.Forms.Grid
{
    [Serializable]
    public class GridDropDownCellModel : GridTextBoxCellModel
    {
        public GridDropDownCellModel(GridModel grid)
            : base(grid)
        {
        }

        protected GridDropDownCellModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override GridCellRendererBase CreateRenderer(GridControlBase control)
        {
            return new GridDropDownCellRenderer(control, this);
        }
    }

    /// <summary>The pop-up window of a drop-down cell: a borderless tool window holding the renderer's controls.</summary>
    public class GridDropDownContainer : Form
    {
        public GridDropDownContainer()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            KeyPreview = true;
        }

        public event CancelEventHandler ShowingDropDown;

        public event PopupClosedEventHandler CloseDropDown;

        /// <summary>Opens the pop-up at the screen point unless a ShowingDropDown handler cancels it.</summary>
        public void ShowPopup(Point location)
        {
            var e = new CancelEventArgs();
            ShowingDropDown?.Invoke(this, e);
            if (e.Cancel)
                return;
            Location = location;
            Show();
            Activate();
        }

        /// <summary>Closes the pop-up, telling how.</summary>
        public void HidePopup(PopupCloseType popupCloseType)
        {
            if (!Visible)
                return;
            Hide();
            CloseDropDown?.Invoke(this, new PopupClosedEventArgs(popupCloseType));
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            HidePopup(PopupCloseType.Deactivated);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape)
                HidePopup(PopupCloseType.Canceled);
            else if (e.KeyCode == Keys.Enter)
                HidePopup(PopupCloseType.Done);
        }
    }

    /// <summary>The button of a drop-down cell: a click opens the cell's pop-up.</summary>
    public class GridCellComboBoxButton
    {
        private readonly GridDropDownCellRenderer m_Renderer;

        public GridCellComboBoxButton(GridDropDownCellRenderer renderer)
        {
            m_Renderer = renderer;
        }

        /// <summary>Where the button is drawn (set by the renderer's layout: the right end of the cell).</summary>
        public Rectangle Bounds { get; set; }

        public void PerformClick()
        {
            m_Renderer.ShowDropDown();
        }
    }

    /// <summary>The drop-down settings of a renderer.</summary>
    public class GridDropDownImp
    {
        /// <summary>Whether the text part takes the focus when the cell is activated.</summary>
        public bool InitFocusEditPart { get; set; }
    }

    public class GridDropDownCellRenderer : GridTextBoxCellRenderer, IPopupChild
    {
        private GridDropDownContainer m_DropDownContainer;

        public GridDropDownCellRenderer(GridControlBase grid, GridCellModelBase cellModel)
            : base(grid, cellModel)
        {
            DropDownImp = new GridDropDownImp();
        }

        public GridCellComboBoxButton DropDownButton { get; set; }

        public GridDropDownImp DropDownImp { get; private set; }

        /// <summary>Whether the cell's text cannot be typed (the value is chosen in the pop-up only).</summary>
        public bool DisableTextBox { get; set; }

        public GridDropDownContainer DropDownContainer
        {
            get { return m_DropDownContainer; }
        }

        /// <summary>Creates the pop-up container; a derived renderer adds its controls to it.</summary>
        protected virtual void InitializeDropDownContainer()
        {
            m_DropDownContainer = new GridDropDownContainer();
            m_DropDownContainer.ShowingDropDown += DropDownContainerShowingDropDown;
            m_DropDownContainer.CloseDropDown += DropDownContainerCloseDropDown;
        }

        /// <summary>Opens the pop-up below the current cell.</summary>
        public void ShowDropDown()
        {
            if (m_DropDownContainer == null)
                InitializeDropDownContainer();
            Rectangle cell = Grid.RangeInfoToRectangle(GridRangeInfo.Cell(RowIndex, ColIndex));
            m_DropDownContainer.ShowPopup(Grid.PointToScreen(new Point(cell.Left, cell.Bottom)));
        }

        public virtual void DropDownContainerShowingDropDown(object sender, CancelEventArgs e)
        {
        }

        public virtual void DropDownContainerCloseDropDown(object sender, PopupClosedEventArgs e)
        {
            ChildClosing(this, e.PopupCloseType);
            Grid.RaiseCurrentCellCloseDropDown(e.PopupCloseType);
        }

        /// <summary>Told when the pop-up closes; a derived renderer takes the pop-up's value on Done.</summary>
        public virtual void ChildClosing(IPopupChild childUI, PopupCloseType popupCloseType)
        {
        }

        protected override void OnButtonClicked(int rowIndex, int colIndex, int button)
        {
            base.OnButtonClicked(rowIndex, colIndex, button);
            ShowDropDown();
        }

        public override void Dispose()
        {
            m_DropDownContainer?.Dispose();
            base.Dispose();
        }
    }
}
