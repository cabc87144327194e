// The commands the TriPlus panel buttons can run (CommandType property of the button controls).
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ThirdPartyPanelControls
{
    /// <summary>
    /// Members are numbered implicitly from 0 in order, so inserting one shifts every later value.
    /// StopSamplerOperation is 6 here but 7 in TriPlusRSHCommandType, so convert between the two
    /// enums by name, not by number.
    /// </summary>
    public enum TriPlus100LsCommandType
    {
        /// <summary>
        /// Being 0, this is what an unset field or default of the type holds.
        /// </summary>
        UnknownEnumValue,
        ShowStatus,
        ShowVirtualTerminal,
        ShowTrayConfiguration,
        CleanSyringe,
        SyringeExchangeWizard,
        StopSamplerOperation,
        ReadBarcode,
        ShowSamplerView
    }

    public enum TriPlusRSHCommandType
    {
        UnknownEnumValue,
        ShowStatus,
        ShowVirtualTerminal,
        ShowTrayConfiguration,
        CleanSyringe,
        /// <summary>
        /// FiberConditioning and ITEXConditioning take 5 and 6 here, where TriPlus100LsCommandType
        /// has a single SyringeExchangeWizard at 5.
        /// </summary>
        FiberConditioning,
        ITEXConditioning,
        StopSamplerOperation,
        ReadBarcode,
        ShowSamplerView
    }
}
