using Mivotor.Chromeleon.InstrumentMethod.Interfaces;

namespace Mivotor.Chromeleon.InstrumentMethod.Implementation.Import
{
    /// <summary>Makes the data blocks of a method from the data a method of the older data system carries.</summary>
    public static class MethodDataBlockImport
    {
        /// <summary>The tandem settings the older data system keeps in typed fields.</summary>
        public static IMethodDataBlock CreateLegacyX2TandemDataBlock(int numberOfHardwarePasses, int numberOfPasses,
            double massIsolationWidth, double collisionEnergy, string collisionGasUid)
        {
            return new LegacyX2TandemDataBlock
            {
                NumberOfHardwarePasses = numberOfHardwarePasses,
                NumberOfPasses = numberOfPasses,
                MassIsolationWidth = massIsolationWidth,
                CollisionEnergy = collisionEnergy,
                CollisionGasUid = collisionGasUid
            };
        }

        /// <summary>Data of another program, kept as it is under the id it had.</summary>
        public static IMethodDataBlock CreateDataBlockFromCm6Data(string cm6DataId, byte[] data)
        {
            return new PlugInBinaryDataBlock(cm6DataId, data);
        }
    }
}
