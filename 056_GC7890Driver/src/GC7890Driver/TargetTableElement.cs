namespace GC7890Driver {
  class TargetTableElement {

    private double m_Rate;
    private double m_NextValue;
    private double m_HoldTime;

    public double Rate { get { return m_Rate; } set { m_Rate = value; } }
    public double NextValue { get { return m_NextValue; } set { m_NextValue = value; } }
		/// <summary>
		/// HoldTime can hold value before ramp or after ramp,
		/// simple bridge between two ramps.
		/// </summary>
    public double HoldTime { get { return m_HoldTime; } set { m_HoldTime = value; } }
  }
}
