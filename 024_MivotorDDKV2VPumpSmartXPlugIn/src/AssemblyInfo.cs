using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("SmartXPlugIn")]
[assembly: AssemblyDescription("SmartXPlugIn")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("Northwind Labs")]
[assembly: AssemblyProduct("Vanquish binary pump")]
[assembly: AssemblyCopyright("Copyright © Northwind Labs, 2017")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]
[assembly: AssemblyVersion("2.4.0.0")]

[assembly: AssemblyDefaultAlias("Mivotor.DDK.V2.VPump.SmartXPlugIn.dll")]
[assembly: System.CLSCompliant(true)]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

[assembly: InternalsVisibleTo("Mivotor.DDK.V2.UnitTests, PublicKey=0024000004800000940000000602000000240000525341310004000001000100008560fd086f8a467596791e020e6de1f3d57e3a32fa979c78227950459edd795b7de1c3ab43a2d2bf3963640e7bc40e86db7880e9ce048275f0ba3626911a356d960b5beed10736debb561a3a719d962246d6bf883a2177110a250b514cdf95ddca0a224576dafadb56313857da38ae6ba43a2aca4e69c3f6151cd55ecf4b625dc1f0dcb48cac7b8448148f1951f87a3e342e9fe8c542c6447eb1e27f8af847a66c5eb946cb13e8eb922ecd68b5df807c4c9b72e19c3e49f686b580e508c2796993e474343716504ebc0d62679fb806a830c49e276fa6f9bd04b387f97d0e90bd368cb220dcbcca1950c36a393a543700c5037b40df61327d331f")]
