// Work in progress: types that 062 names and no part declares, declared here only in the shape 062's
// declarations need so that its method bodies can be compiled and counted. Each one leaves this file when it
// is written for real in the part (or new part) whose namespace it continues:
// - Brimerel.Chromeleon.Peptide: peptide sequences and their formulas;
// - BrimerelFisher.CommonCore.Element.Simulation: the MS vendor's isotope and mass simulation (a stand-in);

namespace Brimerel.Chromeleon.Peptide
{
    public static class PeptideHelper
    {
    }
}

namespace BrimerelFisher.CommonCore.Element.Simulation
{
    public class MassSimulator
    {
    }

    public enum Concentration
    {
        One,
        Low,
        High,
        HundredPercent
    }
}
