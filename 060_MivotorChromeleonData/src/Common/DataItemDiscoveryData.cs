/*
 * Holds a discovered item's name, identifier, address and registration flag as plain settable
 * properties.
 */
using System;


namespace Mivotor.Chromeleon.Data.Common
{
	public class DataItemDiscoveryData
    {
        public DataItemDiscoveryData()
        { }

        public string Name { get; set; }
        public Guid Id { get; set; }
        public string Address { get; set; }
        public bool Registered { get; set; }
    }
}
