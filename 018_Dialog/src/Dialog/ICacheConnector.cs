namespace Dialog
{
    // The interface of Dialog.CacheConnector (the copy built here, 017's): it goes with the class.
    // The class implements its Dispose under "IDisposable Members" and its callers dispose it (using): the interface carries IDisposable.
    public interface ICacheConnector : System.IDisposable
    {

        string Server {
            get;
        }

        object Do(string p, ref object oServer, ref object oPort, ref object oDir, ref object oTimeout, ref object ooutStream,
                  ref object oinStream, ref object osoapAction,
                  ref object ousername, ref object opassword, ref object v10, ref object v11, ref object v12, ref object v13,
                  ref object v14, ref object v15, ref object v16);
    }
}
