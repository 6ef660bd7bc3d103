using System;

namespace Dialog
{
	/// <summary>
	/// Summary description for ICacheConnector.
	/// </summary>
	public interface ICacheConnector: IDisposable
	{
		/// <summary>
		/// Spustí proceduru Mumpsu.
		/// </summary>
		/// <param name="routine">Název procedury.</param>
		/// <param name="v1">Argument č. 1.</param>
		/// <param name="v2">Argument č. 2.</param>
		/// <param name="v3">Argument č. 3.</param>
		/// <param name="v4">Argument č. 4.</param>
		/// <param name="v5">Argument č. 5.</param>
		/// <param name="v6">Argument č. 6.</param>
		/// <param name="v7">Argument č. 7.</param>
		/// <param name="v8">Argument č. 8.</param>
		/// <param name="v9">Argument č. 9.</param>
		/// <param name="v10">Argument č. 10.</param>
		/// <param name="v11">Argument č. 11.</param>
		/// <param name="v12">Argument č. 12.</param>
		/// <param name="v13">Argument č. 13.</param>
		/// <param name="v14">Argument č. 14.</param>
		/// <param name="v15">Argument č. 15.</param>
		/// <param name="v16">Argument č. 16.</param>
		/// <returns>Výsledek.</returns>
		object Do(string routine,
			ref object v1, ref object v2, ref object v3, ref object v4,
			ref object v5, ref object v6, ref object v7, ref object v8,
			ref object v9, ref object v10, ref object v11, ref object v12,
			ref object v13, ref object v14, ref object v15, ref object v16);
		/// <summary>
		/// Server.
		/// </summary>
		string Server{get;}
		/// <summary>
		/// Spustí příkaz Mumpsu.
		/// </summary>
		/// <param name="command">Příkaz.</param>
		/// <returns>Výsledek.</returns>
		string Xecute(string command);
	}
}
