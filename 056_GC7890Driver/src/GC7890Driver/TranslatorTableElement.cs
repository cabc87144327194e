/*
 * Holds one intermediate ramp segment (time span, start and stop values, rate) that
 * CmRampTranslator builds from a program step and may extend when merging.
 */
namespace GC7890Driver
{
  class TranslatorTableElement
  {
    /// <summary>
    /// Every field starts at -1 until it is assigned.
    /// </summary>
    private double m_RetentionStart = -1;
    private double m_RetentionStop = -1;

    private double m_StartValue = -1;
    private double m_StopValue = -1;
    private double m_Rate = -1;
    private double m_Duration = -1;

    public double RetentionStart { get { return m_RetentionStart; } set { m_RetentionStart = value; } }
    public double RetentionStop { get { return m_RetentionStop; } set { m_RetentionStop = value; } }

    public double StartValue { get { return m_StartValue; } set { m_StartValue = value; } }
    public double StopValue { get { return m_StopValue; } set { m_StopValue = value; } }
    public double Rate { get { return m_Rate; } set { m_Rate = value; } }
    public double Duration { get { return m_Duration; } set { m_Duration = value; } }
  }
}
