/*
 * Turns a configured syringe size into fixed volume limits and scaling values, and gathers the
 * properties and commands a driver exposes into one table. SyringeValues recognises the sizes 0.5
 * and 5.0 and treats every other size as 10.0. AIASIntProperty and AIASDoubleProperty pair a
 * wrapped integer or double property with a Factor, and test values against that property's
 * data-type minimum and maximum. AIAS1310SymbolTable creates those wrappers in its constructor,
 * but the properties they wrap and the table's other members stay null until a caller assigns
 * them.
 */
using System;
using System.Globalization;
using Mivotor.Chromeleon.Symbols;



namespace Brimerel.AIAS1310.AIAS1310
{
    public class SyringeValues
    {
        public double MaxVolume
        {
            get;
            private set;
        }

        public double MaxAirVolume
        {
            get;
            private set;
        }

        /// <summary>
        /// This is not simply the configured number: after Init it is always 0.5, 5.0 or 10.0,
        /// because any other size is replaced by 10.0.
        /// </summary>
        public double VolumeSyringeName
        {
            get;
            private set;
        }

        /// <summary>
        /// The real volume can differ from the name, as with the 0.5 size, whose real volume is
        /// 1.0.
        /// </summary>
        public double VolumeSyringeReal
        {
            get;
            private set;
        }

        /// <summary>
        /// Init sets this to 10 for the 0.5 size, 2 for 5.0 and 1 otherwise; Digits is 2 only for
        /// the 0.5 size.
        /// </summary>
        public byte Factor
        {
            get;
            private set;
        }

        public byte Digits
        {
            get;
            private set;
        }

        /// <summary>
        /// Double.Parse uses the invariant culture, so a configured value such as "0.5" does not
        /// depend on the machine's decimal separator.
        /// </summary>
        public SyringeValues(string sConfiguredVolumeName)
        {
            VolumeSyringeName = Double.Parse(sConfiguredVolumeName, CultureInfo.InvariantCulture);
            // Init assigns VolumeSyringeName again, so an unknown parsed size such as 7 is still
            // replaced by 10.0.
            Init(VolumeSyringeName);
        }

        public SyringeValues(double dSyringeVolumeName)
        {
            Init(dSyringeVolumeName);
        }

        private void Init(double dSyringeVolumeName)
        {
            VolumeSyringeName = dSyringeVolumeName;

            // The exact comparisons hold for these literal sizes because 0.5 and 5.0 are exactly
            // representable as doubles, but any other value, even one very close to them, takes
            // the 10.0 branch.
            if (0.5 == VolumeSyringeName)
            {
                VolumeSyringeReal = 1.0;
                MaxVolume = 0.5;
                MaxAirVolume = 0.3;
                Factor = 10;
                Digits = 2;

            }
            else if (5.0 == VolumeSyringeName)
            {
                VolumeSyringeReal = 5.0;
                MaxVolume = 2.5;
                MaxAirVolume = 1.5;
                Factor = 2;
                Digits = 1;
            }
            else
            {
                VolumeSyringeReal = 10.0;
                MaxVolume = 5.0;
                MaxAirVolume = 3.0;
                Factor = 1;
                Digits = 1;

                // Example: a configured size of 7 ends here with name 10.0, real volume 10.0,
                // MaxVolume 5.0 and MaxAirVolume 3.0, the same result as a configured 10.
                VolumeSyringeName = 10.0;

            }
        }
    }


    /// <summary>
    /// Property starts null, so CheckLimits and Update throw a NullReferenceException until a
    /// caller assigns it.
    /// </summary>
    public class AIASIntProperty
    {
        public IIntProperty Property
        {
            get;
            set;
        }

        /// <summary>
        /// Factor defaults to 1, and neither CheckLimits nor Update applies it; the value passed in
        /// is compared and stored as given.
        /// </summary>
        public byte Factor { get; set; }


        public AIASIntProperty()
        {
            Factor = 1;
        }

        /// <summary>
        /// Both bounds are inclusive: with a range of 0 to 15, a value of 15 passes and 16 fails.
        /// </summary>
        public bool CheckLimits(UInt16 value)
        {
            if ((Property.DataType.Maximum < value) || (Property.DataType.Minimum > value))
            {
                return false;
            }


            return true;

        }

        public void Update(UInt16 inValue)
        {

            Property.Update(inValue);
        }

    }


    public class AIASDoubleProperty
    {


        public IDoubleProperty Property
        {
            get;
            set;
        }

        public Byte Factor { get; set; }


        public AIASDoubleProperty()
        {
            Factor = 1;
        }

        /// <summary>
        /// Forwards the value unscaled and unchecked; a caller that needs the range test has to
        /// call CheckLimits first.
        /// </summary>
        public void Update(double inValue)
        {
            Property.Update(inValue);
        }

        /// <summary>
        /// Multiplies by Factor, so 0.5 with Factor 10 gives 5.0.
        /// </summary>
        private double Factorize(double inValue)
        {
            double dValue = inValue * Factor;
            return dValue;

        }

        public bool CheckLimits(double value)
        {
            if ((Property.DataType.Maximum < value) || (Property.DataType.Minimum > value))
            {
                return false;
            }


            return true;

        }
 
    }



    public class AIAS1310SymbolTable
    {
        public IIntProperty StateFirmware { get; set; }

        public IIntProperty Ready { get; set; }

        public IIntProperty Connected { get; set; }

        public AIASDoubleProperty AirVolume { get; set; }
        public AIASDoubleProperty Volume { get; set; }
        public AIASDoubleProperty SyringeVolume { get; set; }

        public AIASDoubleProperty PreInjectDelayTime { get; set; }//PRE_INJECT_DELAY_TIME
        public AIASDoubleProperty PostInjectDelayTime { get; set; }//POST_INJECT_DELAY_TIME

        public AIASIntProperty DrawSpeed { get; set; }
        public AIASIntProperty Position { get; set; }
        public AIASIntProperty WashCycles { get; set; }
        public AIASIntProperty FillStrokes { get; set; }
        public AIASIntProperty PreInjectWashVial { get; set; }
        public AIASIntProperty PreInjectWashCycles { get; set; }
        public AIASIntProperty PostInjectWashVial { get; set; }
        public AIASIntProperty PostInjectWashCycles { get; set; }
        public AIASIntProperty NeedleDepth { get; set; }

        public IStringProperty _TrayDescription { get; set; }



        public IStringProperty FirmwareVersion { get; set; }
        public AIASIntProperty MountedSide { get; set; }
        public AIASIntProperty TrayType { get; set; }
        public AIASIntProperty GcType { get; set; }
        public AIASIntProperty SupportFakeInjection { get; set; }
        public AIASIntProperty ModeDualInjectionSynchronization { get; set; }


        public IInjectHandler InjectHandler
        {
            get;
            set;
        }

        public ICommand Wash { get; set; }
        public ICommand Clean { get; set; }
        public ICommand Stop { get; set; }
        public ICommand Recalibrate { get; set; }

        /// <summary>
        /// Every AIASIntProperty and AIASDoubleProperty member gets a fresh wrapper here, but the
        /// wrapped properties and the interface-typed members (StateFirmware, Ready, Connected, the
        /// string properties, InjectHandler and the commands) stay null until assigned.
        /// </summary>
        public AIAS1310SymbolTable()
        {
            MountedSide = new AIASIntProperty();
            AirVolume = new AIASDoubleProperty();
            Volume = new AIASDoubleProperty();
            SyringeVolume = new AIASDoubleProperty();
            PreInjectDelayTime = new AIASDoubleProperty();
            PostInjectDelayTime = new AIASDoubleProperty();
            DrawSpeed = new AIASIntProperty();
            Position = new AIASIntProperty();
            WashCycles = new AIASIntProperty();
            FillStrokes = new AIASIntProperty();
            PreInjectWashVial = new AIASIntProperty();
            PreInjectWashCycles = new AIASIntProperty();
            PostInjectWashVial = new AIASIntProperty();
            PostInjectWashCycles = new AIASIntProperty();
            NeedleDepth = new AIASIntProperty();
            TrayType = new AIASIntProperty();
            GcType = new AIASIntProperty();
            SupportFakeInjection = new AIASIntProperty();
            ModeDualInjectionSynchronization = new AIASIntProperty();
        }

    }
}
