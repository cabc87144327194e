/*
 * A channel picker for parameter editing that fills a drop-down from the editor context and writes
 * the choice back into a ChannelParameters object. When the context changes, the list gets three
 * kinds of entry: a sentinel entry meaning "the selected channel", detection channels keyed by
 * their trailing number, and other channels keyed by their full name. FillControls selects the
 * entry matching the stored parameters. GetValues keeps the parameter object that the Validated
 * handler later updates, so GetValues has to run before the combo box is validated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.ReportFormula.Editor;
using Syncfusion.Windows.Forms.Tools;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction.ParameterControls
{
    /// <summary>
    /// Parameter control for Channel selection - based upon the ChannelParameters class
    /// </summary>
    public class ChannelSelectionControl : BaseParameterEditorControl
    {
        #region Private Constants
        /// <summary>
        /// Sentinel value on the first list entry. Choosing it clears ChannelName, and it is the
        /// entry selected when no channel number or name is stored.
        /// </summary>
        private const string SelectedChannel = "selectedChannel";

        #endregion Private Constants

        #region Private Fields

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Holds ChannelComboBoxitem entries; DisplayMember makes the list show DisplayValue while
        /// Value is what gets matched and stored.
        /// </summary>
        private ComboBoxAdv m_ChannelComboBox;

        #endregion

        #region Constructors

        public ChannelSelectionControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Private properties

        /// <summary>
        /// Set by GetValues and written by OnChannelComboBoxValidated; it is null if the container
        /// passed in was not a ChannelParameters.
        /// </summary>
        private ChannelParameters Parameters { get; set; }

        /// <summary>
        /// Evaluates to 16, the number of characters removed from detection channel names to leave
        /// their number key.
        /// </summary>
        private int DetectionChannelPrefixLength
        {
            get
            {
                return "DetectionChannel".Length;
            }
        }

        #endregion

        #region Private classes

        /// <summary>
        /// Pairs the text shown in the list with the key used for matching and for writing
        /// parameters.
        /// </summary>
        private class ChannelComboBoxitem
        {
            public string DisplayValue { get; private set; }
            public string Value { get; private set; }
            public ChannelComboBoxitem(string displayValue, string value)
            {
                DisplayValue = displayValue;
                Value = value;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Adds entries to whatever the list already holds, in a fixed order: sentinel, then
        /// detection channels, then other channels.
        /// </summary>
        private void FillChannelComboBox()
        {
            // Selected channel as the first item
            ChannelComboBoxitem item = new ChannelComboBoxitem(FractionVariableResources.SELECTED_CHANNEL_LIST_ENTRY, SelectedChannel);
            m_ChannelComboBox.Items.Add(item);

            // Detection Channels
            IEnumerable<string> detectionchannels = ParameterEditorControlUtilities.GetDetectionChannelNames(Context);
            foreach (string channel in detectionchannels)
            {
                // For example, "DetectionChannel2" gives the value "2", which the Validated
                // handler parses into DetectionChannelNo 2. Each name must be at least 16
                // characters long, or Remove throws ArgumentOutOfRangeException.
                string value = channel.Remove(0, DetectionChannelPrefixLength);
                item = new ChannelComboBoxitem(channel, value);
                m_ChannelComboBox.Items.Add(item);
            }

            // other Channels
            IEnumerable<string> channels = ParameterEditorControlUtilities.GetChannelNames(Context);
            foreach (string channel in channels)
            {
                // Other channels use the name as both display text and key, so a pick is stored as
                // ChannelName.
                item = new ChannelComboBoxitem(channel, channel);
                m_ChannelComboBox.Items.Add(item);
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Gets the values from the control and puts them into the parameter dictionary.
        /// </summary>
        protected override void GetValues(IParameterContainer parameters)
        {
            base.GetValues(parameters);
            // Only keeps the reference; the values themselves are written when the combo box is
            // validated.
            Parameters = parameters as ChannelParameters;
        }

        /// <summary>
        /// Fills the controls with values from the parameter dictionary.
        /// </summary>
        protected override void FillControls(IParameterContainer parameters)
        {
            base.FillControls(parameters);

            ChannelParameters channelParameters = parameters as ChannelParameters;

            // A channel number takes priority over a channel name, and the sentinel entry is the
            // fallback when neither is set.
            if (channelParameters != null)
            {
                // Select Channel
                if (channelParameters.DetectionChannelNo != null)
                {
                    foreach (var item in m_ChannelComboBox.Items)
                    {
                        var channelitem = item as ChannelComboBoxitem;
                        if (channelitem != null)
                        {
                            // The number is formatted as text to compare it with the keys, so
                            // DetectionChannelNo 3 matches the entry whose Value is "3".
                            if (string.Equals(channelitem.Value, channelParameters.DetectionChannelNo.Value.ToString(CultureInfo.CurrentCulture), StringComparison.InvariantCultureIgnoreCase))
                            {
                                m_ChannelComboBox.SelectedItem = item;
                                break;
                            }
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(channelParameters.ChannelName)) 
                {
                    // Stays true only when no list entry matches; it is cleared on a match.
                    bool channelFound = true;
                    // is channel in list?
                    foreach (var item in m_ChannelComboBox.Items)
                    {
                        var channelitem = item as ChannelComboBoxitem;
                        if (channelitem != null)
                        {
                            if (string.Equals(channelitem.Value, channelParameters.ChannelName, StringComparison.InvariantCultureIgnoreCase))
                            {
                                m_ChannelComboBox.SelectedItem = item;
                                channelFound = false;
                                break;
                            }
                        }
                    }
                    // A name missing from the list is shown as free text, so it is kept rather
                    // than replaced.
                    if (channelFound)
                    {
                        //not in list but a formula reference
                        m_ChannelComboBox.Text = channelParameters.ChannelName;
                    }
                }
                else
                {
                    foreach (var item in m_ChannelComboBox.Items)
                    {
                        var channelitem = item as ChannelComboBoxitem;
                        if (channelitem != null)
                        {
                            if (string.Equals(channelitem.Value, SelectedChannel, StringComparison.InvariantCultureIgnoreCase))
                            {
                                m_ChannelComboBox.SelectedItem = item;
                                break;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #region Protected event methods

        /// <summary>
        /// Event callback to notify the control about the current context
        /// </summary>
        protected override void OnContextChanged()
        {
            base.OnContextChanged();

            // The entry list depends on the context's channel names, so it is rebuilt here and not
            // in the constructor.
            FillChannelComboBox();
        }

        private void OnChannelComboBoxValidated(object sender, EventArgs e)
        {
            ChannelComboBoxitem channeltomeasure = m_ChannelComboBox.SelectedItem as ChannelComboBoxitem;
            if (channeltomeasure != null)
            {
                int i;
                // A numeric key marks a detection channel; only DetectionChannelNo is set, and
                // ChannelName is left unchanged.
                if (int.TryParse(channeltomeasure.Value, out i))
                {
                    Parameters.DetectionChannelNo = i;
                }
                else
                {
                    // The sentinel clears the name; any other key is stored as the name. In both
                    // cases the channel number is cleared.
                    if (string.Equals(channeltomeasure.Value, SelectedChannel, StringComparison.InvariantCultureIgnoreCase))
                    {
                        Parameters.ChannelName = null;
                    }
                    else
                    {
                        Parameters.ChannelName = channeltomeasure.Value;
                    }
                    Parameters.DetectionChannelNo = null;
                }
            }
            else if (!string.IsNullOrEmpty(m_ChannelComboBox.Text))
            {
                Parameters.ChannelName = m_ChannelComboBox.Text;
            }
        }
        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed resources held in the designer container are released, and only on
            // explicit disposal.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChannelSelectionControl));
            this.m_ChannelComboBox = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            ((System.ComponentModel.ISupportInitialize)(this.m_ChannelComboBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_ChannelComboBox
            // 
            this.m_ChannelComboBox.AllowNewText = false;
            resources.ApplyResources(this.m_ChannelComboBox, "m_ChannelComboBox");
            this.m_ChannelComboBox.AutoComplete = false;
            this.m_ChannelComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_ChannelComboBox.DisplayMember = "DisplayValue";
            this.m_ChannelComboBox.Name = "m_ChannelComboBox";
            this.m_ChannelComboBox.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.m_ChannelComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
            this.m_ChannelComboBox.Validated += new System.EventHandler(this.OnChannelComboBoxValidated);
            // 
            // ChannelSelectionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ChannelComboBox);
            this.Name = "ChannelSelectionControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_ChannelComboBox)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
