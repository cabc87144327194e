/*
 * Works out the detector's ready state together with a readable list of not-ready causes, and
 * queues outgoing commands. CalculateReady reads the in-progress flags, the status and error bit
 * words and a few property values, appends one resource text per active cause, and publishes the
 * joined text along with a 1/0 ready flag. The TaskSend overloads wrap a command id, with an
 * optional int or string argument, in small immutable task objects and enqueue them on
 * m_SendQueue. They do nothing while that queue is null.
 */
namespace Mivotor.VWD3000
{
    using Mivotor.Chromeleon.Symbols;
    using Mivotor.VWD3000.Properties;
    using System;
    using System.Text;

    internal partial class VWD3000_Main
    {
        /// <summary>
        /// Starts as ready and can only turn not-ready. Several causes add text without affecting
        /// readiness, so the cause text can be non-empty while the ready flag is 1.
        /// </summary>
        internal void CalculateReady()
        {
            StringBuilder builder = new StringBuilder();
            bool isReady = true;
            // m_prop_13 equal to 1 blocks readiness on its own.
            if ((this.m_prop_13.Value == 1))
            {
                builder.Append(Resources.nrc0);
                isReady = false;
            }
            // Each running-operation flag adds its own cause text and blocks readiness; the order
            // of these checks sets the order of causes in the text.
            if (this.m_ADCTestInProgress)
            {
                builder.Append(Resources.nrc20);
                isReady = false;
            }
            if (this.m_AZDInProgress)
            {
                builder.Append(Resources.nrc1);
                isReady = false;
            }
            if (this.m_AZTInProgress)
            {
                builder.Append(Resources.nrc2);
                isReady = false;
            }
            if (this.m_FMCalInProgress)
            {
                builder.Append(Resources.nrc3);
                isReady = false;
            }
            if (this.m_FMChkInProgress)
            {
                builder.Append(Resources.nrc27);
                isReady = false;
            }
            if (this.m_FMDarkInProgress)
            {
                builder.Append(Resources.nrc1f);
                isReady = false;
            }
            if (this.m_FMIInProgress)
            {
                builder.Append(Resources.nrc4);
                isReady = false;
            }
            if (this.m_FMTstInProgress)
            {
                builder.Append(Resources.nrc22);
                isReady = false;
            }
            if (this.m_FMStd1InProgress)
            {
                builder.Append(Resources.nrc26);
                isReady = false;
            }
            if (this.m_FMSO1InProgress)
            {
                builder.Append(Resources.nrc23);
                isReady = false;
            }
            if (this.m_FMSO2InProgress)
            {
                builder.Append(Resources.nrc24);
                isReady = false;
            }
            if (this.m_FTestInProgress)
            {
                builder.Append(Resources.nrc29);
                isReady = false;
            }
            if (this.m_FMUVInProgress)
            {
                builder.Append(Resources.nrc25);
                isReady = false;
            }
            if (this.m_GMCalInProgress)
            {
                builder.Append(Resources.nrc5);
                isReady = false;
            }
            if (this.m_GMChkInProgress)
            {
                builder.Append(Resources.nrc28);
                isReady = false;
            }
            if (this.m_GMIInProgress)
            {
                builder.Append(Resources.nrc6);
                isReady = false;
            }
            if (this.m_GMTstInProgress)
            {
                builder.Append(Resources.nrc7);
                isReady = false;
            }
            if (this.m_GMUCInProgress)
            {
                builder.Append(Resources.nrc21);
                isReady = false;
            }
            if (this.m_IDetInProgress)
            {
                builder.Append(Resources.nrc8);
                isReady = false;
            }
            if (this.m_LDInProgress)
            {
                builder.Append(Resources.nrc1c);
                isReady = false;
            }
            if (this.m_LVInProgress)
            {
                builder.Append(Resources.nrc1d);
                isReady = false;
            }
            if (this.m_PeakInProgress)
            {
                builder.Append(Resources.nrc9);
                isReady = false;
            }
            if (this.m_StopInProgress)
            {
                builder.Append(Resources.nrc2d);
                isReady = false;
            }
            if (this.m_RDSDCInProgress)
            {
                builder.Append(Resources.nrca);
                isReady = false;
            }
            if (this.m_ScanInProgress)
            {
                builder.Append(Resources.nrcb);
                isReady = false;
            }
            if (this.m_ResetInProgress)
            {
                builder.Append(Resources.nrc1e);
                isReady = false;
            }
            if (this.m_WRDInProgress)
            {
                builder.Append(Resources.nrc2a);
                isReady = false;
            }
            if (this.m_WSPTInProgress)
            {
                builder.Append(Resources.nrc2b);
                isReady = false;
            }
            if (this.m_WUPInProgress)
            {
                builder.Append(Resources.nrc2c);
                isReady = false;
            }
            // The status and error words are examined only when m_prop_179 holds a string starting
            // with "0x"; otherwise none of the bit checks below run, and only the flags above
            // decide readiness.
            if ((this.m_prop_179.Value != null) && this.m_prop_179.Value.StartsWith("0x"))
            {
                // Status bits are active-low, so a cleared bit adds its cause. Most are
                // informational: only 0x80 (while m_prop_acqState is 1), 0x1000 and 0x8000 block
                // readiness, and bit 0x2000 is not checked.
                if (this.m_statusBits.HasValue)
                {
                    if ((this.m_statusBits.Value & 1) == 0)
                    {
                        builder.Append(Resources.nrcc);
                    }
                    if ((this.m_statusBits.Value & 2) == 0)
                    {
                        builder.Append(Resources.nrcd);
                    }
                    if ((this.m_statusBits.Value & 4) == 0)
                    {
                        builder.Append(Resources.nrce);
                    }
                    if ((this.m_statusBits.Value & 8) == 0)
                    {
                        builder.Append(Resources.nrcf);
                    }
                    if ((this.m_statusBits.Value & 0x10) == 0)
                    {
                        builder.Append(Resources.nrc10);
                    }
                    if ((this.m_statusBits.Value & 0x20) == 0)
                    {
                        builder.Append(Resources.nrc11);
                    }
                    if ((this.m_statusBits.Value & 0x40) == 0)
                    {
                        builder.Append(Resources.nrc12);
                    }
                    if ((this.m_statusBits.Value & 0x80) == 0)
                    {
                        builder.Append(Resources.nrc13);
                        // The warning audit is written on every call while the bit stays clear and
                        // m_prop_acqState is 1, not just once.
                        if ((this.m_prop_acqState.Value == 1))
                        {
                            this.Device.AuditMessage(AuditLevel.Warning, Resources.wavelength_mismatch);
                            isReady = false;
                        }
                    }
                    if ((this.m_statusBits.Value & 0x100) == 0)
                    {
                        builder.Append(Resources.nrc14);
                    }
                    if ((this.m_statusBits.Value & 0x200) == 0)
                    {
                        builder.Append(Resources.nrc15);
                    }
                    if ((this.m_statusBits.Value & 0x400) == 0)
                    {
                        builder.Append(Resources.nrc16);
                    }
                    if ((this.m_statusBits.Value & 0x800) == 0)
                    {
                        builder.Append(Resources.nrc17);
                    }
                    // m_showCMF latches the error audit. It is logged once when bit 0x1000 goes
                    // clear and re-armed only after a later call sees the bit set again, so
                    // repeated calls do not flood the audit trail.
                    if ((this.m_statusBits.Value & 0x1000) == 0)
                    {
                        builder.Append(Resources.nrc18);
                        if (this.m_showCMF)
                        {
                            this.Device.AuditMessage(AuditLevel.Error, Resources.Critical_module_failure);
                            this.m_showCMF = false;
                        }
                        isReady = false;
                    }
                    else
                    {
                        this.m_showCMF = true;
                    }
                    if ((this.m_statusBits.Value & 0x4000) == 0)
                    {
                        builder.Append(Resources.nrc1a);
                    }
                    if ((this.m_statusBits.Value & 0x8000) == 0)
                    {
                        builder.Append(Resources.nrc1b);
                        isReady = false;
                    }
                }
                // Error bits are active-high, and each checked bit that is set both adds its text
                // and blocks readiness. Bits 0x8 and 0x80, and any bit above 0x400, are not
                // checked.
                if (this.m_errorBits.HasValue && (this.m_errorBits.Value > 0))
                {
                    if ((this.m_errorBits.Value & 1) == 1)
                    {
                        builder.Append(Resources.errorFGPA);
                        isReady = false;
                    }
                    if ((this.m_errorBits.Value & 2) == 2)
                    {
                        builder.Append(Resources.errorDAC);
                        isReady = false;
                    }
                    if ((this.m_errorBits.Value & 4) == 4)
                    {
                        builder.Append(Resources.errorI2C);
                        isReady = false;
                    }
                    if ((this.m_errorBits.Value & 0x10) == 0x10)
                    {
                        builder.Append(Resources.errorADC);
                        isReady = false;
                    }
                    if ((this.m_errorBits.Value & 0x20) == 0x20)
                    {
                        builder.Append(Resources.errorMotor);
                        isReady = false;
                    }
                    if ((this.m_errorBits.Value & 0x40) == 0x40)
                    {
                        builder.Append(Resources.warnNoLamp);
                        isReady = false;
                    }
                    if ((this.m_errorBits.Value & 0x100) == 0x100)
                    {
                        builder.Append(Resources.errorLampHouseFan);
                        isReady = false;
                    }
                    if ((this.m_errorBits.Value & 0x200) == 0x200)
                    {
                        builder.Append(Resources.errorElectronicsFan);
                        isReady = false;
                    }
                    if ((this.m_errorBits.Value & 0x400) == 0x400)
                    {
                        builder.Append(Resources.warnNoFlowCell);
                        isReady = false;
                    }
                }
            }
            // Strips the final two characters of the joined causes. The Length check matters
            // because Remove with a start of -2 on an empty builder throws
            // ArgumentOutOfRangeException.
            if (builder.Length > 0)
            {
                builder.Remove(builder.Length - 2, 2);
            }
            // Update is called on both the causes and the ready flag on every pass, even when
            // nothing changed, with the causes first.
            this.m_prop_RdyChk_Causes.Update(builder.ToString());
            this.m_prop_ready.Update(new int?(isReady ? 1 : 0));
        }

        
        /// <summary>
        /// Drops the command without error while m_SendQueue is null, so sends issued before the
        /// queue exists are lost rather than throwing.
        /// </summary>
        internal void TaskSend(string id)
        {
            if (this.m_SendQueue != null)
            {
                this.m_SendQueue.Enqueue(new SendTask_S(id));
            }
        }

        internal void TaskSend(string id, int value)
        {
            if (this.m_SendQueue != null)
            {
                this.m_SendQueue.Enqueue(new SendTask_SI(id, value));
            }
        }

        /// <summary>
        /// The string argument is stored as given, including null.
        /// </summary>
        internal void TaskSend(string id, string value)
        {
            if (this.m_SendQueue != null)
            {
                this.m_SendQueue.Enqueue(new SendTask_SS(id, value));
            }
        }

        /// <summary>
        /// Exposes m_diag_InProgress; this flag is not among those CalculateReady checks.
        /// </summary>
        internal bool DiagInProgress
        {
            get
            {
                return this.m_diag_InProgress;
            }
        }

        /// <summary>
        /// A plain holder with public fields; a null field means no value is held.
        /// </summary>
        private class TrackedProperties
        {
            public int? uvLampState;
            public int? visLampState;
            public double?[] twoDWavelength;
        }

        /// <summary>
        /// The three SendTask types have no common base other than object, so whatever reads
        /// m_SendQueue must tell them apart by runtime type. Each is immutable after construction.
        /// </summary>
        private class SendTask_S
        {
            private string m_id;
            public SendTask_S(string id)
            {
                this.m_id = id;
            }
            public string ID
            {
                get
                {
                    return this.m_id;
                }
            }
        }

        /// <summary>
        /// Carries an id with an int argument, stored by value at construction.
        /// </summary>
        private class SendTask_SI
        {
            private string m_id;
            private int m_value;

            public SendTask_SI(string id, int value)
            {
                this.m_id = id;
                this.m_value = value;
            }

            public string ID
            {
                get
                {
                    return this.m_id;
                }
            }

            public int Value
            {
                get
                {
                    return this.m_value;
                }
            }
        }

        /// <summary>
        /// Carries an id with a string argument that may be null.
        /// </summary>
        private class SendTask_SS
        {
            private string m_id;
            private string m_value;

            public SendTask_SS(string id, string value)
            {
                this.m_id = id;
                this.m_value = value;
            }

            public string ID
            {
                get
                {
                    return this.m_id;
                }
            }

            public string Value
            {
                get
                {
                    return this.m_value;
                }
            }
        }
    }
}
