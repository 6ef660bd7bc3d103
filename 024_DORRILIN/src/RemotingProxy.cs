using System;

namespace DORRILIN
{
	/// <summary>
	/// Client.
	/// </summary>
	public class RemotingProxy : DORRILIN.Interface.IRemotingContract
	{
		DORRILIN.Interface.IRemotingContract srv;

		public RemotingProxy(string url)
		{
			// Create a proxy to the remote object.
			this.srv = (DORRILIN.Interface.IRemotingContract) Activator.GetObject(typeof(DORRILIN.Interface.IRemotingContract),url);
		}

		public object NetDo(string routine, ref object v1, ref object v2, ref object v3, ref object v4, ref object v5, ref object v6, ref object v7, ref object v8, ref object v9, ref object v10, ref object v11, ref object v12, ref object v13, ref object v14, ref object v15, ref object v16)
		{
			// This is a remote call passed to the server.
			return srv.NetDo(routine,ref v1,ref v2,ref v3,ref v4,ref v5,ref v6,ref v7,ref v8,ref v9,ref v10,ref v11,ref v12,ref v13,ref v14,ref v15,ref v16);
		}

		public string NetXecute(string command)
		{
			// This is a remote call passed to the server.
			return srv.NetXecute(command);
		}
	}
}
