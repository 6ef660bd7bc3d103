/*
 * Minimal local product description: it holds the product code, reports type PCDLocal, and asks
 * PCDhelper.GetApplicationPath_ for the directory on each read.
 */
using System;

namespace Dialog
{

	/// <summary>
	/// Summary description for PCDLocal.
	/// </summary>
	public class PCDLocal:IPCD
	{

        private string productCode;

        public PCDLocal(string productCode)    
        {
            this.productCode=productCode;
        }

        public string ProductCode
        {
            get { return productCode; }
        }

        public ConfigType Type
        {
           
            get {  return ConfigType.PCDLocal;}
        }




        public string Directory
        {
            get
            { 
                return PCDhelper.GetApplicationPath_(ProductCode);
            }
        }

    }
}
