using System;

namespace Talrelor.Acquity.Driver
{
    static class Defines
    {
        /// <summary>
        /// Raw data floats are 32-bit single precision values.
        /// </summary>
        internal static int SNumberOfBytesPerFloat = 4;
        /// <summary>
        /// Since the client multiplies values by the signal factor, 0.001 cancels a scaling of
        /// 1000.
        /// </summary>
        internal static double SCmSignalFactor = 0.001;  // because the signalfactor is multiplied to the values
        // in the Acquity Client (@see cm documentation)

        internal static String SStrOff = "Off";
        internal static String SStrOn = "On";
        internal static String SAcqOnStr = "AcqOn";
        internal static String SAcqOffStr = "AcqOff";
        internal static String SStrReady = "Ready";
        internal static String SStrNotReady = "NotReady";
        /// <summary>
        /// Header format codes: 1 for 2D uniform data, 3 for 3D uniform data.
        /// </summary>
        internal static uint DataFormat2DUniform = 1;
        internal static uint DataFormat3DUniform = 3;

        internal static double SCmDataRate100Hz = 100;

        /// <summary>
        /// In Acquity client all time values (for triggering e.g.) are measured in [s / 100Hz]
        /// </summary>
        internal static int STimeStepDivisor = 100;

        internal static int SNumberOfDiodes = 512;

        /// <summary>
        /// Milliseconds in one minute, 60000.
        /// </summary>
        internal static double SMinToMilliSec = 60 * 1000;

        internal static string SStr3RdPartyDataKey =
            @"Mivotor.Talrelor.Acquity.System.com.mivotor.cm.acquity";

        internal static string SRunInformation = @"RunInformation";
        internal static string SInjection = @"Injection";
        internal static string SVolume = @"Volume";
        internal static string SLocation = @"Location";
        internal static string SRunTime = @"RunTime";
        internal static string SDoubleFormat = @"F2";
        internal static string SSequenceExtension = ".SEQ";

        internal static readonly char[] SAcquityFormattedMethodNewLineDelm = new[] { '\n' };
        internal static readonly char[] SSampleMonikerPathDelm = new[] { '/' };

        internal static readonly char[] SLineFeedCarriageReturn = new[] { '\n', '\r' };

        /// <summary>
        /// These are the single precision float limits, despite their names.
        /// </summary>
        internal static float MaxDoubleVal = 3.4028235E+38F;
        internal static float MinDoubleVal = -3.4028235E+38F;

        /// <summary>
        /// We have to wait because of possible error messages from ACQUITY
        /// </summary>
        internal static int WaitTimeForErrorMsgAfterSystemErrStateWasDetectedInMs = 30000; // 30 seconds

        // Defines for Thread.Join(timeout)

        internal static int SInfiniteTimeOut = -1;
        internal static int S500MsTimeOut = 500;
        internal static int SOneSecTimeOut = 1000;
        internal static int STenSecTimeOut = 10000;
        internal static int SFiveSecTimeOut = 5000;

    }
}
