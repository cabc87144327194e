// Stand-in for Syncfusion.Windows.Forms.Tools.CardLayout (Syncfusion.Tools.Windows): a layout component
// that shows one child of its container at a time, the "card" whose name is selected. Here the selected
// card fills the container's display area and the other children are hidden.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public enum CardLayoutMode
    {
        Default,
        Fill,
        SingleCard,
    }

    public class CardLayout : Component, ISupportInitialize
    {
        private readonly Dictionary<Control, string> m_CardNames = new Dictionary<Control, string>();
        private Control m_ContainerControl;
        private string m_SelectedCard;

        public CardLayout()
        {
        }

        public CardLayout(IContainer container)
        {
            container?.Add(this);
        }

        public bool AutoLayout { get; set; }

        public CardLayoutMode LayoutMode { get; set; }

        /// <summary>Shows the card of the name (as setting SelectedCard does).</summary>
        public void Show(string cardName)
        {
            SelectedCard = cardName;
        }

        public Control ContainerControl
        {
            get { return m_ContainerControl; }
            set
            {
                if (m_ContainerControl != null)
                {
                    m_ContainerControl.Layout -= OnContainerLayout;
                }
                m_ContainerControl = value;
                if (m_ContainerControl != null)
                {
                    m_ContainerControl.Layout += OnContainerLayout;
                }
                ShowSelectedCard();
            }
        }

        public string SelectedCard
        {
            get { return m_SelectedCard; }
            set
            {
                m_SelectedCard = value;
                ShowSelectedCard();
            }
        }

        public void SetCardName(Control control, string cardName)
        {
            m_CardNames[control] = cardName;
            if (m_SelectedCard == null)
            {
                m_SelectedCard = cardName;
            }
            ShowSelectedCard();
        }

        /// <summary>The selected card fills the container's display area, so its sizes are not kept.</summary>
        public void SetMinimumSize(Control control, Size size)
        {
        }

        /// <summary>The selected card fills the container's display area, so its sizes are not kept.</summary>
        public void SetPreferredSize(Control control, Size size)
        {
        }

        private void OnContainerLayout(object sender, LayoutEventArgs e)
        {
            PlaceSelectedCard();
        }

        private void ShowSelectedCard()
        {
            if (m_ContainerControl == null)
            {
                return;
            }
            foreach (Control child in m_ContainerControl.Controls)
            {
                string name;
                child.Visible = m_CardNames.TryGetValue(child, out name) && name == m_SelectedCard;
            }
            PlaceSelectedCard();
        }

        private void PlaceSelectedCard()
        {
            if (m_ContainerControl == null)
            {
                return;
            }
            foreach (Control child in m_ContainerControl.Controls)
            {
                string name;
                if (m_CardNames.TryGetValue(child, out name) && name == m_SelectedCard)
                {
                    child.Bounds = m_ContainerControl.DisplayRectangle;
                }
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            ShowSelectedCard();
        }
    }
}
