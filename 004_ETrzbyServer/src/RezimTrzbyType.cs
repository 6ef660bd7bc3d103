/*
 * Declares a data contract enumeration with the two values Bezny and Zjednoduseny.
 */
using System.Runtime.Serialization;

namespace ETrzbyServer
{
	[DataContract(Namespace = "http://cz.valvivex.com/eTrzby/contract")]
	public enum RezimTrzbyType
	{
		[EnumMember]
		Bezny,
		[EnumMember]
		Zjednoduseny,
	}
}
