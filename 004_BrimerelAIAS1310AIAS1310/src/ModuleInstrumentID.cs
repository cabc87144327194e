namespace Brimerel.AIAS1310.AIAS1310
{
    /// <summary>
    /// The bits of the instrument map (Mivotor.Chromeleon.DDK.InstrumentID) under the names of the
    /// modules they stand for; Master is Ins1, P4_Syringe Ins2 and so on.
    /// </summary>
    public enum ModuleInstrumentID
    {
        Master = 0x1,
        P4_Syringe = 0x2,
        P4_Loop = 0x4,
        Columnswitch = 0x8,
        Valveswitch = 0x10,
        PostColumnSwitch = 0x20,
        Selectionswitch = 0x40,
        Suppressorswitch = 0x80,
        Eluentgenerator = 0x100,
        Reservoirswitch = 0x200,
        Faultvalveswitch = 0x400,
        Pump = 0x800,
        GradientPump = 0x1000,
        Sampler = 0x2000,
        Detector = 0x4000,
        Cascade = 0x8000,
    }
}
