/*
 * Describes a client whose central-upgrade directory is a share on a host supplied by PCDhelper.
 * The constructor starts an asynchronous Directory.Exists check on that share and sets a deadline
 * one second later. CentralUpgradeDir waits only for whatever is left of that deadline and returns
 * the share path if the check finished and found the directory. The first completed result is
 * cached in directoryExists. When no host is known, no check starts and CentralUpgradeDir is
 * always null.
 */
using System;
using System.IO;

namespace Dialog
{
    public class PCDDcomClient : IPCDClientConfig
    {

        /// <summary>
        /// The one-second limit counts from construction, not from the first property read.
        /// </summary>
        private const int maxSecondsForResolve = 1; //aby to opravdu nebylo strasne pomale

        /// <summary>
        /// Deadline for the existence check, fixed in the constructor.
        /// </summary>
        private DateTime maxResolveTime;
        /// <summary>
        /// Null when no check was started; CentralUpgradeDir then returns null.
        /// </summary>
        IAsyncResult directoryExistsAsyncResult;
        directoryExistsInvoker directoryExistsDelegate; // EndInvoke na delegátu, který volal BeginInvoke
        bool? directoryExists; // EndInvoke jen jednou, vlastnost se čte opakovaně

        private string productCode;

        public PCDDcomClient(string productCode)
        {
            this.productCode = productCode;


            string directory = generateDirectory_(productCode);

            if (directory != null)
            {
                // The existence check runs on "\\host\share\." while the state object keeps
                // "\\host\share\", because TrimEnd('.') removes only trailing dots.
                directory += ".";//tecka musi byt na konci
                directoryExistsDelegate = new directoryExistsInvoker(System.IO.Directory.Exists);
                directoryExistsAsyncResult = directoryExistsDelegate.BeginInvoke(directory, null, directory.TrimEnd('.')); ; // stav: adresář bez tečky
                //takze zkontrolu adresar ...
                maxResolveTime = DateTime.Now.AddSeconds(maxSecondsForResolve); //do kdy ma byt vyresen                    
            }
        }


        /// <summary>
        /// Builds "\\host\share\" from the host and share name. It returns null when the host is
        /// null.
        /// </summary>
        private static string generateDirectory_(string productCode)
        {
            string productShareName = PCDhelper.GetShareNameX(productCode);
            string dcomServerHost = PCDhelper.GetDcomServerHost_();

            string directory = null;

            if (dcomServerHost != null)
            {
                directory = string.Format(@"\\{0}\{1}\", dcomServerHost, productShareName);
            }

            return directory;

        }


        #region IPCDClientConfig Members

        public string ProductCode
        {
            get { return productCode; }
        }


        private delegate bool directoryExistsInvoker(string path);

        public bool IsCentralUpgrade
        {
            get
            {
                return CentralUpgradeDir != null;
            }

        }

        public string CentralUpgradeDir
        {
            get
            {

                string localCentralUpgradeDir = null;



                if (directoryExistsAsyncResult != null)
                {

                    // Remaining time until the deadline. For example, a read 0.3 s after
                    // construction waits at most 0.7 s, and a read after the deadline does not
                    // wait.
                    TimeSpan maxWaitTime = maxResolveTime.Subtract(DateTime.Now);

                    if (maxWaitTime.CompareTo(TimeSpan.Zero) > 0)
                    {
                        directoryExistsAsyncResult.AsyncWaitHandle.WaitOne(maxWaitTime, false);
                    }


                    // If the check has not finished, this read returns null; a later read may find
                    // it completed.
                    if (directoryExistsAsyncResult.IsCompleted)
                    {

                        try
                        {
                            // EndInvoke may be called only once per BeginInvoke, so its result is
                            // stored in directoryExists and reused on later reads.
                            if ((directoryExists ?? (directoryExists = directoryExistsDelegate.EndInvoke(directoryExistsAsyncResult))).Value)
                            {
                                localCentralUpgradeDir = directoryExistsAsyncResult.AsyncState as string;
                            }
                        }
                        catch
                        {
                            // Any exception from the check is treated as "no directory".
                            localCentralUpgradeDir = null;
                        }

                    }

                }





                return localCentralUpgradeDir;
            }
        }



        #endregion

        #region IPCDConfig Members

        public string Directory
        {
            get
            {
                return PCDhelper.GetApplicationPath_(productCode);

            }

        }




        public ConfigType Type
        {
            get {  return ConfigType.PCDDcomClient;}

        }
        #endregion
    }

}
