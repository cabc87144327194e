/*
 * Carries only a discovered item's name and identifier, without its address or registration flag.
 */
using System;


namespace Mivotor.Chromeleon.Data.Common
{
	public class DataItemDiscoveryInfo
    {
        public DataItemDiscoveryInfo()
        { }

        public string Name { get; set; }
        public Guid Id { get; set; }
    }
}
