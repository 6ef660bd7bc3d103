/*
 * Gives COM callers one call that turns a dentist's treatment note into text. The input is wrapped
 * in DentistDekurs, and the result of its ConvertToPcDoktor is returned.
 */
using valvivex.import;
using valvivex.lib;
using System;
using System.Runtime.InteropServices;

namespace dialogfrmtools {


	[Guid("14F1ABFD-2C72-4943-B9F6-347097E4DD9F")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ComDekursConverter {
		public String FromDentist(String dentistDekurzBlob) {
			// Both null and "" are refused with ArgumentNullException.
			if (string.IsNullOrEmpty(dentistDekurzBlob)) {
				throw new ArgumentNullException("dentistDekurzBlob", "Zadaný parametr je prázdný");
			}
			var dentistDekurs = new DentistDekurs(dentistDekurzBlob);
			return dentistDekurs.ConvertToPcDoktor();
		}
	}
}
