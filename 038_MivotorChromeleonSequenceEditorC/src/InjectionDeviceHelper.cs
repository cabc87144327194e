using System;
using System.Collections.Generic;
using System.Linq;

using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Helper;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Common.LogicUtil.TrayLayout;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    internal static class InjectionDeviceHelper
    {
        /// <summary>
        /// Create a <see cref="DiscreteValueCollection{double}"/> out of <see cref="RackPosition"/> collection
        /// </summary>
        /// <param name="positionEnumeration">enumeration of rackpositions</param>
        /// <returns>DiscreteValueCollection</returns>
        public static DiscreteValueCollection<double> ConvertToDiscreteValueCollection(this IEnumerable<RackPosition> positionEnumeration)
        {
            var discreteVals = new DiscreteValueCollection<double>();
            var discreteValPos = 0;
            foreach (var rackPos in positionEnumeration)
            {
                // Values are zero-based indices in gathered order, so a value depends on every
                // position added before it.
                discreteVals.Add(new DiscreteValue<double>(discreteValPos++, rackPos.ToString()));
            }
            return discreteVals;
        }

        /// <summary>
        /// Create a <see cref="DiscreteValueCollection{double}"/> out of SymbolTable
        /// </summary>
        public static DiscreteValueCollection<double> AssignInjectionDeviceParameters(ISymbolTable symbolTable)
        {
            if (symbolTable == null)
            {
                throw new ArgumentNullException("symbolTable");
            }
            var rackPositions = new List<RackPosition>();
            // With no inject devices, the result is an empty collection.
            var injectDevices = DeviceHelper.GetInjectDevices(symbolTable);
            foreach (var injectDevice in injectDevices)
            {
                IValue trayDescrVal = null;
                var trayDescription = injectDevice.Child("_TrayDescription") as IProperty;
                if (trayDescription != null)
                {
                    trayDescrVal = trayDescription.OnlineSymbolValue;
                }

                IEnumerable<RackPosition> positions;
                // A non-empty tray description takes precedence. A missing property, missing value
                // or empty string falls back to asking the device.
                if (trayDescrVal != null && !string.IsNullOrEmpty(trayDescrVal.BindingValue))
                {
                    positions = new RackDescription(trayDescrVal.BindingValue);
                }
                else
                {
                    var positionHelper = new PositionHelper(injectDevice);
                    positions = positionHelper.SamplerPositions();
                }
                // ToList is needed because the filter reads rackPositions; feeding it to AddRange
                // lazily would change the list while Any enumerates it. Duplicates by tray and
                // tube name are dropped only against earlier devices, so the first device's entry
                // wins. Repeats within one device's own positions are kept.
                rackPositions.AddRange(positions.Where(item => !rackPositions.Any(position => position.TrayName == item.TrayName && position.TubeName == item.TubeName)).ToList());
            }
            return ConvertToDiscreteValueCollection(rackPositions);
        }
    }
}
