/*
 * Declares a data contract response with two required string members, pkp and bkp.
 */
using System.Runtime.Serialization;

namespace ETrzbyServer
{
	[DataContract(Namespace = "http://cz.valvivex.com/eTrzby/contract")]
	public class QueueTrzbaResponseType
	{
		[DataMember(IsRequired=true)]
		public string pkp { get; set; }
		[DataMember(IsRequired = true)]
		public string bkp { get; set; }
	}
}
