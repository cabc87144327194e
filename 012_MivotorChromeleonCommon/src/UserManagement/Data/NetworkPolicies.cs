/*
 * Holds one domain's network name policy in an enum serialization adapter and converts it to and
 * from a PoliciesSet through GlobalPolicies. The constructors, NamePolicy and ToPoliciesSet work
 * on the full policy value. ReadFrom and WriteTo persist only the boolean "UseNetBiosNames", so
 * only the NetBIOS choice passes through that path.
 */
using Mivotor.Common.Utilities;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
  #region Class NetworkPolicies

  /// <summary>
  /// Models the network policy settings for one domain.
  /// Note: The serializability attributes and serialization helpers are here for the system settings wizard variables.
  /// </summary>
  [CmDataContract]
  public class NetworkPolicies : ICmSerializable
  {
    #region Construction:

    /// <summary>
    /// Chains to the copy constructor with null, so nothing is copied and the field keeps its
    /// initializer value USE_DEFAULTS.
    /// </summary>
    public NetworkPolicies( ) : this( ( NetworkPolicies )null ) { }

    public NetworkPolicies( NetworkPolicies other )
    {
      if ( other != null )
      {
        NamePolicy = other.NamePolicy;
      }
    }

    /// <summary>
    /// The initializer runs before every constructor body, so a null argument to either constructor
    /// leaves the policy at USE_DEFAULTS.
    /// </summary>
    [CmDataMember( IsRequired = false )]
    private EnumSerializationAdapter<NetworkNamePolicy> m_NamePolicy
      = new EnumSerializationAdapter<NetworkNamePolicy>( NetworkNamePolicy.USE_DEFAULTS );

    public NetworkPolicies( PoliciesSet policies )
    {
      if ( policies == null )
      {
        return;
      }

      GlobalPolicies globPolicies = new GlobalPolicies( policies );
      // Replaces the initializer's adapter with a new one holding the policy read from the set.
      m_NamePolicy = new EnumSerializationAdapter<NetworkNamePolicy>( globPolicies.NetworkNamePolicy );
    }

    #endregion

    #region Public Properties:

    public bool UseNetBiosNames
    {
      get
      {
        return m_NamePolicy.Value == NetworkNamePolicy.USE_NET_BIOS_NAMES;
      }
    }

    public bool UseFullyQualifiedNames
    {
      get
      {
        return m_NamePolicy.Value == NetworkNamePolicy.USE_FULLY_QUALIFIED_NAMES;
      }
    }

    public NetworkNamePolicy NamePolicy
    {
      get
      {
        return m_NamePolicy.Value;
      }
      set
      {
        m_NamePolicy.Value = value;
      }
    }

    #endregion

    #region Public Methods:

    public NetworkPolicies CreateDeepCopy( )
    {
      // The parameterless constructor gives the copy its own adapter, and setting NamePolicy
      // copies only the enum value into it.
      NetworkPolicies copy = new NetworkPolicies
      {
        NamePolicy = this.NamePolicy
      };
      return copy;
    }

    // ICmSerializable:

    private const string NAME_POLICY = "Network/NamePolicy";

    // Optionally serialized:

    public void ReadFrom( ICmSerializationSource source )
    {
      bool useNetBios;
      // Changes the policy only when the key is present and true; a missing key or false leaves
      // the current policy, for example USE_FULLY_QUALIFIED_NAMES, untouched.
      if ( source.ReadBoolean( "UseNetBiosNames", out useNetBios, false ) && useNetBios )
      {
        NamePolicy = NetworkNamePolicy.USE_NET_BIOS_NAMES;
      }
    }
    public void WriteTo( ICmSerializationTarget target )
    {
      // Writes true only for USE_NET_BIOS_NAMES; USE_DEFAULTS and USE_FULLY_QUALIFIED_NAMES are
      // both written as false.
      target.WriteBoolean( "UseNetBiosNames", UseNetBiosNames );
    }

    #endregion

    public PoliciesSet ToPoliciesSet( )
    {
      // Only the network name policy is set on the GlobalPolicies before its PoliciesSet is
      // returned.
      GlobalPolicies policies = new GlobalPolicies
      {
        NetworkNamePolicy = m_NamePolicy.Value,
      };

      return policies.PoliciesSet;
    }

  }

  #endregion

}
