using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MadWizard.WinUSBNet;
using Timer = System.Threading.Timer;

namespace Brimerel.A2D
{
    /// <summary>
    /// An enumeration representing the acquisition modes of A2D and RIF2 devices.
    /// </summary>
    [Flags]
    public enum AcquisitionModes
    {
        /// <summary>
        /// Constant specifying that data acquisition should start as soon as the
        /// device is initialised.
        /// </summary>
        StartImmediately = 0x00,
        /// <summary>
        /// Constant specifying that data acquisition should be controlled by
        /// Start inputs which start and stop the acquisition.
        /// </summary>
        StartOnStartInput = 0x01,
        /// <summary>
        /// Constant specifying that data acquisition should be controlled by
        /// Start inputs which are part of the analogue data.
        /// </summary>
        EmbedStartCodeOnStartInput = 0x02
    }

    /// <summary>
    /// An enumeration representing the analogue read rates of A2D and RIF2 devices.
    /// </summary>
    public enum AcquisitionRates
    {
        /// <summary>
        /// Constant specifying that data acquisition should occur once per second.
        /// </summary>
        OneHz = 0x00,
        /// <summary>
        /// Constant specifying that data acquisition should occur 2.5 times per second.
        /// </summary>
        TwoPointFiveHz = 0x01,
        /// <summary>
        /// Constant specifying that data acquisition should occur five times per second.
        /// </summary>
        FiveHz = 0x02,
        /// <summary>
        /// Constant specifying that data acquisition should occur 10 times per second.
        /// </summary>
        TenHz = 0x03,
        /// <summary>
        /// Constant specifying that data acquisition should occur 25 times per second.
        /// </summary>
        TwentyFiveHz = 0x04,
        /// <summary>
        /// Constant specifying that data acquisition should occur 50 times per second.
        /// </summary>
        FiftyHz = 0x05,
        /// <summary>
        /// Constant specifying that data acquisition should occur 100 times per second.
        /// This is the maximum rate allowed over the "slower" serial communications line.
        /// <note type="note">
        /// This rate is only supported by RIF2 devices and A2Ds with a STM chip running
        /// firmware issue A2D_4M29 onwards.
        /// </note>
        /// </summary>
        OneHundredHz = 0x06,
        /// <summary>
        /// Constant specifying that data acquisition should occur 125 times per second.
        /// This is the maximum rate allowed over the "faster" serial communications line.
        /// <note type="note">
        /// This rate is only supported by RIF2 devices and A2Ds with a STM chip running
        /// firmware issue A2D_4M29 onwards.
        /// </note>
        /// </summary>
        OneHundredAndTwentyFiveHz = 0x07,
        /// <summary>
        /// Constant specifying that data acquisition should occur 250 times per second.
        /// This rate is only supported if two channels are connected.
        /// <note type="note">
        /// This rate is only supported by RIF2 devices with 2 channels connected
        /// and A2Ds with a STM chip running firmware issue A2D_4M29 onwards.
        /// </note>
        /// </summary>
        TwoHundredAndFiftyHz = 0x08,
        /// <summary>
        /// Constant specifying that data acquisition should occur 500 times per second.
        /// This rate is only supported if two channels are connected.
        /// <note type="note">
        /// This rate is only supported by RIF2 devices with 2 channels connected
        /// and A2Ds with a STM chip running firmware issue A2D_4M29 onwards.
        /// </note>
        /// </summary>
        FiveHundredHz = 0x09,
        /// <summary>
        /// Constant specifying that data acquisition should occur 1,000 times per second.
        /// This rate is only supported if two channels are connected.
        /// <note type="note">
        /// This rate is only supported by RIF2 devices with 2 channels connected
        /// and A2Ds with a STM chip running firmware issue A2D_4M29 onwards.
        /// </note>
        /// </summary>
        OneThousandHz = 0x0a
    }

    /// <summary>
    /// An enumeration representing the analogue data rates of A2D and RIF2 devices.
    /// </summary>
    internal enum DeviceDataRates
    {
        /// <summary>
        /// Specifies the low data rate, for use with the 1-5Hz read rates.
        /// </summary>
        Low = 0x00,
        /// <summary>
        /// Specifies the medium data rate, for use with the 10Hz read rate.
        /// </summary>
        Medium = 0x01,
        /// <summary>
        /// Specifies the high data rate, for use with the 25-125Hz read rates.
        /// <note type="note">
        /// The 250+Hz read rates will throw an exception if used with an A2D device.
        /// </note>
        /// </summary>
        High = 0x02
    }

    /// <summary>
    /// An enumeration which specifies the types of device to find.
    /// </summary>
    [Flags]
    public enum DeviceTypes
    {
        /// <summary>
        /// Constant specifying that A2D devices awaiting firmware should be included in
        /// the list of devices found.
        /// </summary>
        AwaitingFirmware = 0x01,
        /// <summary>
        /// Constant specifying that A2D devices that already have firmware should be included
        /// in the list of devices found.
        /// </summary>
        WithFirmware = 0x02
    }

    /// <summary>
    /// An enumeration representing the LED colours of A2D and RIF2 devices.
    /// </summary>
    public enum LedColours
    {
        /// <summary>
        /// The LED is off.
        /// </summary>
        Off = 0,
        /// <summary>
        /// The LED is green.
        /// </summary>
        Green = 1,
        /// <summary>
        /// The LED is red.
        /// </summary>
        Red = 2,
        /// <summary>
        /// The LED is amber.
        /// </summary>
        Amber = 3
    }

    /// <summary>
    /// An enumeration representing whether a LED on a RIF2 device is on, off or blinking at two different rates.
    /// </summary>
    public enum LedStates
    {
        /// <summary>
        /// The LED is off.
        /// </summary>
        Off = 0,
        /// <summary>
        /// The LED is solid.
        /// </summary>
        On = 1,
        /// <summary>
        /// The LED is blinking slowly(approximately 1 second on, 1 second off).
        /// </summary>
        SlowBlink = 2,
        /// <summary>
        /// The LED is blinking rapidly (approximately 250 milliseconds on, 250 milliseconds off).
        /// </summary>
        RapidBlink = 3
    }

    /// <summary>
    /// An enumeration representing the voltage read ranges of A2D and RIF2 devices.
    /// <note type="note">
    /// 1v range is only supported by RIF2 devices, A2D modules only support the 2 and 10V ranges.
    /// </note>
    /// </summary>
    public enum VoltageRanges
    {
        /// <summary>
        /// A constant representing the signed range -1V to +1V.
        /// </summary>
        OneV = 1,
        /// <summary>
        /// A constant representing the signed range -2V to +2V.
        /// </summary>
        TwoV = 2,
        /// <summary>
        /// A constant representing the signed range -5V to +5V.
        /// </summary>
        FiveV = 4,
        /// <summary>
        /// A constant representing the signed range -10V to +10V.
        /// </summary>
        TenV = 8
    }

    /// <summary>
    /// Implements a delegate describing the signature of the event handler used to signal
    /// when analogue data is available for reading.
    /// </summary>
    /// <param name="sender">The UsbDevice causing the event.</param>
    public delegate void DataEventHandler(object sender);

    /// <summary>
    /// Implements a delegate describing the signature of the event handler used to signal
    /// when the device has been disconnected.
    /// </summary>
    /// <param name="sender">The UsbDevice causing the event.</param>
    public delegate void DisconnectionHandler(object sender);

    /// <summary>
    /// Implements a delegate describing the signature of the event handler used to signal
    /// when the state monitor block has been updated.
    /// </summary>
    /// <param name="sender">The UsbDevice causing the event.</param>
    /// <param name="e">The new status information.</param>
    public delegate void StatusEventHandler(object sender, StatusMonitorBlock e);

    /// <summary>
    /// An interface representing A2D and RIF2 module, including state and control properties.
    /// </summary>
    public interface IA2DDevice : IA2DDeviceBase
    {
        /// <summary>
        /// Gets the device pathname for the device.
        /// </summary>
        string DevicePath { get; }

        /// <summary>
        /// Gets the serial number of the device.
        /// </summary>
        string SerialNumber { get; }

        /// <summary>
        /// Gets the LED colour state of the device.
        /// </summary>
        LedColours LED { get; }


        /// <summary>
        /// Gets or sets the state of device relay 1.
        /// </summary>
        bool Relay1 { get; set; }

        /// <summary>
        /// Gets or sets the state of device relay 2.
        /// </summary>
        bool Relay2 { get; set; }

        /// <summary>
        /// Gets or sets the state of device relay 3.
        /// </summary>
        bool Relay3 { get; set; }

        /// <summary>
        /// Gets or sets the state of device relay 4.
        /// </summary>
        bool Relay4 { get; set; }

        /// <summary>
        /// Gets or sets the state of device relay 5.
        /// </summary>
        bool Relay5 { get; set; }

        /// <summary>
        /// Gets or sets the state of device relay 6.
        /// </summary>
        bool Relay6 { get; set; }

        /// <summary>
        /// Gets or sets the state of device relay 7.
        /// </summary>
        bool Relay7 { get; set; }

        /// <summary>
        /// Gets or sets the state of device relay 8.
        /// </summary>
        bool Relay8 { get; set; }


        /// <summary>
        /// Gets the state of device input 1 (bit 0).
        /// </summary>
        bool Input1 { get; }

        /// <summary>
        /// Gets the state of device input 2 (bit 1).
        /// </summary>
        bool Input2 { get; }

        /// <summary>
        /// Gets the state of device input 3 (bit 2).
        /// </summary>
        bool Input3 { get; }

        /// <summary>
        /// Gets the state of device input 4 (bit 3).
        /// </summary>
        bool Input4 { get; }

        /// <summary>
        /// Gets the state of device input 5 (bit 4).
        /// </summary>
        bool Input5 { get; }

        /// <summary>
        /// Gets the state of device input 6 (bit 5).
        /// </summary>
        bool Input6 { get; }

        /// <summary>
        /// Gets the state of device input 7 (bit 6).
        /// </summary>
        bool Input7 { get; }

        /// <summary>
        /// Gets the state of device input 8 (bit 7).
        /// </summary>
        bool Input8 { get; }


        /// <summary>
        /// Gets whether the device Start button is pressed.
        /// </summary>
        bool StartButtonPressed { get; }

        /// <summary>
        /// Gets whether the device Stop button is pressed.
        /// </summary>
        bool StopButtonPressed { get; }

        /// <summary>
        /// Gets whether the device Left (or No) button is pressed.
        /// </summary>
        bool LeftButtonPressed { get; }

        /// <summary>
        /// Gets whether the device Right (or Yes) button is pressed.
        /// </summary>
        bool RightButtonPressed { get; }


        /// <summary>
        /// Gets whether the device Start Channel button for channel 1 is pressed.
        /// </summary>
        bool StartChannel1ButtonPressed { get; }

        /// <summary>
        /// Gets whether the device Stop Channel button for channel 1 is pressed.
        /// </summary>
        bool StopChannel1ButtonPressed { get; }

        /// <summary>
        /// Gets whether the device Start Channel button for channel 2 is pressed.
        /// </summary>
        bool StartChannel2ButtonPressed { get; }

        /// <summary>
        /// Gets whether the device Stop Channel button for channel 2 is pressed.
        /// </summary>
        bool StopChannel2ButtonPressed { get; }


        /// <summary>
        /// Gets the version of the device firmware.
        /// </summary>
        int A2DVersion { get; }

        /// <summary>
        /// Gets the version of the firmware file loaded onto the device.
        /// </summary>
        string FirmwareVersion { get; }


        /// <summary>
        /// Gets or sets the screen message.
        /// <note type="note">
        /// This property is not supported on A2D modules, only RIF2 devices.
        /// </note>
        /// </summary>
        string Screen { get; set; }


        /// <summary>
        /// Gets or sets all the calibration pages for the device.
        /// <note type="note">
        /// This property is not supported on firmware versions 4M15 onwards.
        /// </note>
        /// </summary>
        CalibrationData Calibration { get; set; }

        /// <summary>
        /// Gets or sets the calibration page for channel 1, range 1.
        /// <note type="note">
        /// This property is not supported on firmware versions 4M15 onwards.
        /// </note>
        /// </summary>
        DSCommCalibDetails CalibrationPage1 { get; set; }

        /// <summary>
        /// Gets or sets the calibration page for channel 1, range 2.
        /// <note type="note">
        /// This property is not supported on firmware versions 4M15 onwards.
        /// </note>
        /// </summary>
        DSCommCalibDetails CalibrationPage2 { get; set; }

        /// <summary>
        /// Gets or sets the calibration page for channel 1, range 3.
        /// <note type="note">
        /// This property is not supported on firmware versions 4M15 onwards.
        /// </note>
        /// </summary>
        DSCommCalibDetails CalibrationPage3 { get; set; }

        /// <summary>
        /// Gets or sets the calibration page for channel 2, range 1.
        /// <note type="note">
        /// This property is not supported on firmware versions 4M15 onwards.
        /// </note>
        /// </summary>
        DSCommCalibDetails CalibrationPage4 { get; set; }

        /// <summary>
        /// Gets or sets the calibration page for channel 2, range 2.
        /// <note type="note">
        /// This property is not supported on firmware versions 4M15 onwards or 1V RIF2s.
        /// </note>
        /// </summary>
        DSCommCalibDetails CalibrationPage5 { get; set; }

        /// <summary>
        /// Gets or sets the calibration page for channel 2, range 3.
        /// <note type="note">
        /// This property is not supported on firmware versions 4M15 onwards or 1V RIF2s.
        /// </note>
        /// </summary>
        DSCommCalibDetails CalibrationPage6 { get; set; }

        /// <summary>
        /// Gets or sets the data available in the calibration journal.
        /// </summary>
        string Journal { get; set; }


        /// <summary>
        /// Gets the collection of error text sent by the device.
        /// </summary>
        List<string> ErrorLog { get; }

        /// <summary>
        /// Gets the current state monitor block sent by the device.
        /// </summary>
        StatusMonitorBlock Status { get; }


        /// <summary>
        /// Gets the state and control interface to channel 1 on the device.
        /// </summary>
        IA2DChannel Channel1 { get; }

        /// <summary>
        /// Gets the state and control interface to channel 2 on the device.
        /// </summary>
        IA2DChannel Channel2 { get; }

        /// <summary>
        /// Initialises communications with devices awaiting firmware or that already
        /// have firmware.
        /// </summary>
        void Initialise();

        /// <summary>
        /// Writes the device serial number to the device.
        /// </summary>
        void WriteSerialNumber(byte[] serialNumber);

        /// <summary>
        /// Event to signal whenever analogue data is available for reading.
        /// </summary>
        event DataEventHandler OnDataAvailable;

        /// <summary>
        /// Event to signal whenever the state monitor block has been updated.
        /// </summary>
        event StatusEventHandler OnStatusChange;

        /// <summary>
        /// Event to signal whenever the device gets disconnected.
        /// </summary>
        event DisconnectionHandler OnDisconnection;
    }

    /// <summary>
    /// An interface representing A2D and RIF2 modules, including state and control properties.
    /// </summary>
    public interface IA2DDeviceBase
    {
        /// <summary>
        /// Gets whether the device has firmware installed.
        /// </summary>
        bool HasFirmware { get; }

        /// <summary>
        /// Downloads the relevant firmware installed.
        /// </summary>
        void DownloadFirmware();
    }

    /// <summary>
    /// An interface representing the acquisition settings for A2D and RIF2 modules.
    /// </summary>
    public interface IA2DChannel
    {
        /// <summary>
        /// Gets or sets the LED status of the channel.
        /// </summary>
        LedStates LedState { get; set; }

        /// <summary>
        /// Gets the LED status of the channel, ON or OFF only.
        /// </summary>
        bool LED { get; }

        /// <summary>
        /// Gets or sets whether the device is acquiring data.
        /// </summary>
        bool IsAcquiring { get; set; }

        /// <summary>
        /// Gets or sets the acquisition mode of the device.
        /// </summary>
        AcquisitionModes AcquisitionMode { get; set; }

        /// <summary>
        /// Gets the last acquired data points.
        /// </summary>
        List<int[]> AcquiredPoints { get; }

        /// <summary>
        /// Gets or sets the acquisition rate of the device using the A2D standard rates.
        /// </summary>
        AcquisitionRates AcquisitionRate { get; set; }

        /// <summary>
        /// Gets or sets the acquisition rate of the device.
        /// </summary>
        double AcquisitionRateHz { get; set; }

        /// <summary>
        /// Gets or sets the voltage range setting of the device, using the A2D standard ranges.
        /// </summary>
        VoltageRanges VoltageRange { get; set; }

        /// <summary>
        /// Gets or sets the voltage range setting of the device in volts.
        /// </summary>
        int VoltageRangeV { get; set; }


        /// <summary>
        /// Gets or sets the calibration details for the calibration points 1, 2, 3 and 4 for the module.
        /// <note type="note">
        /// This property is not supported on firmware versions 4M15 onwards.
        /// </note>
        /// </summary>
        DSCommCalibDetails CalibrationPage1 { get; set; }

        /// <summary>
        /// Gets or sets the calibration details for the calibration points 1, 2, 3 and 4 for the module.
        /// <note type="note">
        /// This property is not supported on firmware versions 4M15 onwards.
        /// </note>
        /// </summary>
        DSCommCalibDetails CalibrationPage2 { get; set; }

        /// <summary>
        /// Gets or sets the calibration details for the calibration points 1, 2, 3 and 4 for the module.
        /// <note type="note">
        /// This property is not supported on firmware versions 4M15 onwards.
        /// </note>
        /// </summary>
        DSCommCalibDetails CalibrationPage3 { get; set; }

        /// <summary>
        /// Gets or sets the calibration details for the calibration points 1, 2, 3 and 4 for the module.
        /// <note type="note">
        /// This property is not supported on firmware versions 4M15 onwards.
        /// </note>
        /// </summary>
        DSCommCalibDetails CalibrationPage4 { get; set; }

        /// <summary>
        /// Gets the calibration details for the current calibration range.
        /// </summary>
        DSCommCalibRange CurrentCalibrationRange { get;}

        /// <summary>
        /// Gets whether this channel's start button is pressed.
        /// </summary>
        bool StartChannelPressed { get; }

        /// <summary>
        /// Gets whether this channel's stop button is pressed.
        /// </summary>
        bool StopChannelPressed { get; }


        /// <summary>
        /// Updates the device LEDs to reflect the current acquisition setup.
        /// </summary>
        void CheckLED();

        /// <summary>
        /// Resets the device acquisition to its starting point.
        /// <note type="note">
        /// This operation is not supported on firmware versions 16 and prior.
        /// </note>
        /// </summary>
        void ResetAcquisition();

        /// <summary>
        /// Starts continuous acquisition of analogue data from the device.
        /// <note type="note">
        /// This operation will only work once after the channel object has been initialised,
        /// as the device is instructed to start "streaming" data out, until instructed otherwise.
        /// If monitoring is terminated with the StopAnalogue() method and another call made to
        /// MonitorAnalogue() the data collected will assume a previously used input channel, which
        /// may not represent the voltage range you think it does.  At this point a re-initialisation
        /// will be required to force the device to stream data out again.
        /// </note>
        /// </summary>
        void MonitorAnalogue();

        /// <summary>
        /// Converts a raw data point to a calibrated double voltage readout
        /// </summary>
        /// <param name="uncalibratedData">The unscaled integer voltage representing the analogue reading.</param>
        /// <returns>The calibrated analogue voltage measurement, in volts.</returns>
        double CalibrateAcquiredPoint(int uncalibratedData);
    }

    /// <summary>
    /// An interface representing demo variants of A2D and RIF2 devices.
    /// </summary>
    public interface IA2DDemoDevice
    {
        /// <summary>
        /// Sets the start channel button state.
        /// </summary>
        /// <param name="channelIndex">The zero-based channel button.</param>
        /// <param name="state">The button pressed state.</param>
        void SetStartChannelState(int channelIndex, bool state);
    }
}
