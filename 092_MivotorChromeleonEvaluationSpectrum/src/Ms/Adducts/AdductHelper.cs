using System.Collections.Generic;
using System.Linq;

namespace Mivotor.Chromeleon.Evaluation.Spectrum.Ms.Adducts
{
    /// <summary>An adduct ion of a molecule M, written as its formula (e.g. "M+H"), with the charge of the ion.</summary>
    public class Adduct
    {
        public Adduct(string formula, int charge)
        {
            Formula = formula;
            Charge = charge;
        }

        public string Formula { get; private set; }

        public int Charge { get; private set; }
    }

    /// <summary>The adducts that mass detection offers, with charges 1 to 3 and -1 to -3.</summary>
    public static class AdductHelper
    {
        private static readonly List<Adduct> s_AllAdducts = new List<Adduct>
        {
            new Adduct("M+H", 1),
            new Adduct("M+NH4", 1),
            new Adduct("M+Na", 1),
            new Adduct("M+K", 1),
            new Adduct("M+2H", 2),
            new Adduct("M+H+NH4", 2),
            new Adduct("M+H+Na", 2),
            new Adduct("M+H+K", 2),
            new Adduct("M+2Na", 2),
            new Adduct("M+3H", 3),
            new Adduct("M+2H+Na", 3),
            new Adduct("M+H+2Na", 3),
            new Adduct("M+3Na", 3),
            new Adduct("M-H", -1),
            new Adduct("M+Cl", -1),
            new Adduct("M+HCOO", -1),
            new Adduct("M+CH3COO", -1),
            new Adduct("M-2H", -2),
            new Adduct("M-3H", -3),
        };

        /// <summary>All adducts, positive charges first.</summary>
        public static IEnumerable<Adduct> AllAdducts
        {
            get { return s_AllAdducts; }
        }

        /// <summary>The adduct of the formula; null when there is none.</summary>
        public static Adduct GetAdduct(string formula)
        {
            return s_AllAdducts.FirstOrDefault(item => item.Formula == formula);
        }
    }
}
