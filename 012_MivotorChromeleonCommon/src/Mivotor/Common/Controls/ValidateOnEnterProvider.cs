/*
 * Stores, per control, whether Enter should validate it, as an extender property the designer
 * offers on every control.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// Extends controls with the property ValidateOnEnter: whether pressing Enter in the control
    /// should validate it (its owner asks through <see cref="GetValidateOnEnter"/>).
    /// </summary>
    [ProvideProperty("ValidateOnEnter", typeof(Control))]
    public class ValidateOnEnterProvider : Component, IExtenderProvider, ISupportInitialize
    {
        /// <summary>
        /// Holds just the controls set to true; a control not in the set reads false.
        /// </summary>
        private readonly HashSet<Control> m_Controls = new HashSet<Control>();

        public ValidateOnEnterProvider()
        {
        }

        public ValidateOnEnterProvider(IContainer container)
            : this()
        {
            container?.Add(this);
        }

        public bool CanExtend(object extendee)
        {
            return extendee is Control;
        }

        /// <summary>
        /// With DefaultValue(false), the designer writes out only the controls set to true.
        /// </summary>
        [DefaultValue(false)]
        public bool GetValidateOnEnter(Control control)
        {
            return control != null && m_Controls.Contains(control);
        }

        public void SetValidateOnEnter(Control control, bool value)
        {
            // Adding a control twice keeps one entry, and removing an absent control does nothing.
            if (value)
                m_Controls.Add(control);
            else
                m_Controls.Remove(control);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
