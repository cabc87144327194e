/*
 * Loads data for an IDataItem, loads the spectra of an ISpectralField given a required count and
 * returns an int pair, and loads that field's spectra retention times.
 */
using System.Diagnostics.Contracts;
using CM6SDKLib;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Mapping
{
    internal interface ISpectralFieldMapper
    {
        void LoadData(IDataItem item);
        ValuePair<int> LoadFieldSpectra(ISpectralField field, int required);
        void LoadSpectraRetentionTimes(ISpectralField field);
    }
}
