/*
 * Creates the fixed string properties a device reports about itself: firmware version, model
 * number, serial number and type. Each is created on the parent device with ddk.CreateString(48),
 * marked not writable, and given an audit level that excludes one flag.
 */
using System;
using Mivotor.Chromeleon.Symbols;
using Mivotor.Chromeleon.DDK;
using GC7890Helper;
using GC7890Toolbox;
using GC7890Driver.Properties;

namespace GC7890Driver
{
    internal class RenmeVikProperties
    {
        #region Constants

        public enum StringPropertyID { FIRMWARE_VERSION, MODEL_NUMBER , SERIAL_NUMBER };

        #endregion

        #region StringProperties

        /// <summary>
        /// Returns null if id matches none of the three cases, since nothing is created then;
        /// FIRMWARE_VERSION is a custom named property while the other two use standard property
        /// IDs.
        /// </summary>
        public static IStringProperty CreateStringProperty(IDDK ddk, IDevice parentDevice, StringPropertyID id)
        {
            IStringProperty iStringProperty = null;

            switch (id)
            {
                case StringPropertyID.FIRMWARE_VERSION:
                    #region FIRMWARE_VERSION

                    iStringProperty = parentDevice.CreateProperty("FirmwareVersion", Resources.HID_FIRMWARE, ddk.CreateString(48));
                    break;

                    #endregion

                case StringPropertyID.MODEL_NUMBER:
                    #region MODEL_NUMBER

                    iStringProperty = parentDevice.CreateStandardProperty(StandardPropertyID.Model, ddk.CreateString(48));
                    break;

                    #endregion

                case StringPropertyID.SERIAL_NUMBER:
                    #region SERIAL_NUMBER

                    iStringProperty = parentDevice.CreateStandardProperty(StandardPropertyID.SerialNumber, ddk.CreateString(48));
                    break;

                    #endregion
            }

            if (iStringProperty != null)
            {
                // The bitwise complement sets every audit flag except InstrumentConfiguration.
                iStringProperty.AuditLevel = ~AuditLevel.InstrumentConfiguration;
                iStringProperty.Writeable = false;
            }

            return iStringProperty;
        }

        #endregion

        #region TypeProperty

        /// <summary>
        /// Same pattern for the Type standard property, with help text built from typeName through
        /// the HID_TYPE format string.
        /// </summary>
        public static IStringProperty CreateTypeProperty(IDDK ddk, IDevice parentDevice, string typeName)
        {
            IStringProperty iTypeProperty = null;

            iTypeProperty = parentDevice.CreateStandardProperty(StandardPropertyID.Type, ddk.CreateString(48));
            if (iTypeProperty != null)
            {
                iTypeProperty.HelpText = String.Format(Resources.HID_TYPE, typeName);
                // Complement again: every audit flag except GeneralStatus.
                iTypeProperty.AuditLevel = ~AuditLevel.GeneralStatus;
                iTypeProperty.Writeable = false;
            }

            return iTypeProperty;
        }

        #endregion
    }
}
