/*
 * Holds one list row's text, enabled flag, color and an arbitrary Tag. Each setter raises
 * PropertyChanged, with the property name, only when the value actually changes, which lets owning
 * controls repaint. The Color getter reports the gray text color while the item is disabled and
 * keeps the stored color for when it is enabled again.
 */
using System;
using System.ComponentModel;
using System.Drawing;

namespace Brimerel.GCMS.Controls
{
    public class ColoredListBoxItem : INotifyPropertyChanged
    {
        private PropertyChangedEventHandler _propertyChanged;

        private String _text = String.Empty;
        private Boolean _enabled = true;
        private Color _color = Color.Black;
        /// <summary>
        /// Raises PropertyChanged with the given property name when there are subscribers.
        /// </summary>
        private void FireChangeEvent(String propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #region public api

        public object Tag { get; set; }
        public String Text 
        {
            get
            {
                return this._text;
            }
            set
            {
                // Assigning the same text raises no event.
                if (!this._text.Equals(value))
                {
                    this._text = value;
                    this.FireChangeEvent("Text");
                }
            }
        }
        public Boolean Enabled 
        {
            get
            {
                return _enabled;
            }
            set
            {
                // Only an actual change is stored and announced.
                if (_enabled != value)
                {
                    _enabled = value;
                    this.FireChangeEvent("Enabled");
                }
            }
        }
        public Color Color 
        {
            get
            {
                // Disabling does not overwrite _color, so re-enabling brings back the original
                // color.
                if (!Enabled)
                    return SystemColors.GrayText;
                return this._color;
            }
            set
            {
                // Setting an equal color raises no event.
                if (this._color.Equals(value) == false)
                {
                    this._color = value;
                    this.FireChangeEvent("Color");
                }
            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }
    }
}
