/*
 * A plain settable holder for the values that describe one spectrum. These are its retention time,
 * the units and quantities of its time, scan and signal axes, the detector device, an optional
 * comment, three optional numbers, and a dictionary of extra metadata items keyed by name. No rule
 * links one value to another; each property checks only its own input, if anything.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data {
  public class SpectrumCreationData {
    #region Constructor

    /// <summary>
    /// Constructor needed for direct access to spectra creation data.
    /// </summary>
    public SpectrumCreationData() {
      // The dictionary is created once here and exposed only through a getter. Callers add and
      // remove entries on this same instance but cannot replace it.
      m_AdditionalMetadata = new Dictionary<String, IMetadataItem>();
    }

    #endregion // Constructor

    #region Properties

    public Double RetentionTime {
      get { return m_RetentionTime; }
      set { m_RetentionTime = value; }
    }

    /// <summary>
    /// The six string properties for units, quantities and the detector reject null with
    /// ArgumentNullException. They still hold null until first set, because the constructor assigns
    /// none of them. An empty string is accepted.
    /// </summary>
    public String TimeUnit {
      get { return m_TimeUnit; }
      set {
        if(value == null) {
          throw new ArgumentNullException(@"value");
        }
        m_TimeUnit = value;
      }
    }

    public String ScanAxisUnit {
      get { return m_ScanAxisUnit; }
      set {
        if(value == null) {
          throw new ArgumentNullException(@"value");
        }
        m_ScanAxisUnit = value;
      }
    }

    public String ScanAxisQuantity {
      get { return m_ScanAxisQuantity; }
      set {
        if(value == null) {
          throw new ArgumentNullException(@"value");
        }
        m_ScanAxisQuantity = value;
      }
    }

    public String SignalAxisUnit {
      get { return m_SignalAxisUnit; }
      set {
        if(value == null) {
          throw new ArgumentNullException(@"value");
        }
        m_SignalAxisUnit = value;
      }
    }

    public String SignalAxisQuantity {
      get { return m_SignalAxisQuantity; }
      set {
        if(value == null) {
          throw new ArgumentNullException(@"value");
        }
        m_SignalAxisQuantity = value;
      }
    }

    public String DetectorDevice {
      get { return m_DetectorDevice; }
      set {
        if(value == null) {
          throw new ArgumentNullException(@"value");
        }
        m_DetectorDevice = value;
      }
    }

    /// <summary>
    /// Unlike the other string properties, Comment accepts null.
    /// </summary>
    public String Comment {
      get { return m_Comment; }
      set { m_Comment = value;  }
    }

    /// <summary>
    /// The three nullable numbers stay null until assigned, and assigning null is allowed.
    /// </summary>
    public Double? IntegrationTime {
      get { return m_IntegrationTime; }
      set { m_IntegrationTime = value; }
    }

    public Double? ReferenceScanAxisValue {
      get { return m_ReferenceScanAxisValue; }
      set { m_ReferenceScanAxisValue = value; }
    }

    public Double? ReferenceBandwidth {
      get { return m_ReferenceBandwidth; }
      set { m_ReferenceBandwidth = value; }
    }

    public IDictionary<String, IMetadataItem> AdditionalMetadata { get { return m_AdditionalMetadata; } }

    #endregion // Properties

    #region Fields

    /// <summary>
    /// RetentionTime is 0 when it has never been set.
    /// </summary>
    private Double m_RetentionTime;
    private String m_TimeUnit;
    private String m_ScanAxisUnit;
    private String m_ScanAxisQuantity;
    private String m_SignalAxisUnit;
    private String m_SignalAxisQuantity;
    private String m_DetectorDevice;
    private String m_Comment;
    private Double? m_IntegrationTime;
    private Double? m_ReferenceScanAxisValue;
    private Double? m_ReferenceBandwidth;
    private Dictionary<String, IMetadataItem> m_AdditionalMetadata;

    #endregion // Fields
  }
}
