namespace ECommunicationServer.Certificates
{
	/// <summary>
	/// Certificate store to look in: the user's, the machine's or that of the Windows service the server runs as.
	/// </summary>
	public enum CertStoreLocation
	{
		CurrentUser,
		LocalMachine,
		CurrentService
	}
}
