/*
 * Declares the callbacks through which data is pushed: signal points, spectra and report lines,
 * plus notices for unexpected runs and end of data.
 */
using Agilent.InstrumentControl.Interface;
using Mivotor.Chromeleon.Symbols;

namespace Agilent.ICF.Driver
{
    public interface IUpdateDataSink
    {
        void UnexpectedData(string runID);
        void UpdateData(bool autozero, int timestamp, int[] data);
		void UpdateDataEx(DataPointEx[] data);
		void UpdateData(IICSignalInfo info, IICSpectrumData spectrumData);
        void NoMoreData();
        void ReportLine(string line);
    }
}
