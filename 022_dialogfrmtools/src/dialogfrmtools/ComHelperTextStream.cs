/*
 * Exposes a one-pass text reader to COM callers. The reader can be filled from a string, from a
 * method or property of another COM object, or by decoding base64. It is read by line or all at
 * once, or pushed out to a file, an XML document or a property. All members share one
 * StringReader, so every read moves the same position and a second full read returns only what
 * remains. Length keeps the size the text had when loaded, whatever has been read since. Most
 * failures are traced and rethrown as ApplicationErrNoException carrying an Errors code.
 */
using Dialog;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using valvivex.lib;

namespace dialogfrmtools {
	[Guid("86495399-4FB8-406F-9697-D6B49D1A6C8D")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ComHelperTextStream {

		public enum Errors : short {
			NoError = 0,
			ResultNotText = 1,
			UnexpectedException = 2
		}

		private StringReader reader = null;
		/// <summary>
		/// eof is cleared only when fillFrom succeeds. It is set again when ReadLine reaches the
		/// end or ReadToEnd runs.
		/// </summary>
		private bool eof = true;
		/// <summary>
		/// Stays -1 until text is loaded, and is reset to -1 when fillFrom starts.
		/// </summary>
		private int length = -1;

		public ComHelperTextStream() { }

		public ComHelperTextStream(string s) {
			this.reader = new StringReader(s);
			this.length = s.Length;
			this.eof = true;
		}

		[DispId(14)]
		public string AsString {
			get {
				try {
					return reader.ReadToEnd();
				} catch (Exception ex) {
					Trace.WriteLine(DateTime.Now.ToString("s") + " " + ex.ToString());
					throw new ApplicationErrNoException(ex.Message, (short)ComHelperTextStream.Errors.UnexpectedException, ex);
				}
			}
		}

		[DispId(3)]
		public bool EOF {
			get {
				return (reader == null || eof);
			}
		}

		[DispId(5)]
		public int Length {
			get {
				return length;
			}
		}

		[DispId(4)]
		public string ReadLine {
			get {
				string line = null;
				if (this.reader != null) {
					line = this.reader.ReadLine();
					eof = (line == null);
				}
				if (line == null) {
					line = "";
				}
				return line;
			}
		}

		[DispId(8)]
		public void ADODBDumpFieldToFile(Object fieldHandle, String fileName) {
			try {
				var t = fieldHandle.GetType();
				var guid = t.GUID;
				byte[] chunk;
				using (var fs = new FileStream(fileName, FileMode.Create)) {
					do {
						Object[] _params = { (Int64)4096 };
						Object o = t.InvokeMember("GetChunk", BindingFlags.InvokeMethod, null, fieldHandle, _params);
						if (o is System.DBNull) {
							chunk = new byte[] { };
						} else if (o is byte[]) {
							chunk = (byte[])o;
						} else {
							throw new ArgumentException("Neocekavany typ " + o.GetType().Name, "fieldHandle");
						}
						if (chunk.Length > 0) {
							fs.Write(chunk, 0, chunk.Length);
						}
					} while (chunk.Length >= 4096);
				}
			} catch (Exception ex) {
				Trace.WriteLine(DateTime.Now.ToString("s") + " " + ex.ToString());
				Trace.Fail(ex.ToString());
				throw new ApplicationErrNoException(ex.Message, (short)ComHelperTextStream.Errors.UnexpectedException, ex);
			}
		}

		[DispId(9)]
		public String ADODBRsGetString(Object rsHandle, int stringFormat, Int64 NumRows, String columnDelimeter) {
			try {
				var t = rsHandle.GetType();
				var guid = t.GUID;
				Object[] _params = { stringFormat, NumRows, columnDelimeter };
				var o = t.InvokeMember("GetString", BindingFlags.InvokeMethod, null, rsHandle, _params);
				String result = "";
				if (o is String) {
					result = (String)o;
				}
				return result;
			} catch (Exception ex) {
				Trace.WriteLine(DateTime.Now.ToString("s") + " " + ex.ToString());
				throw new ApplicationErrNoException(ex.Message, (short)ComHelperTextStream.Errors.UnexpectedException, ex);
			}
		}


		[DispId(11)]
		public void DecodeBase64(int codePage = 1250) {
			try {
				String str = this.reader.ReadToEnd();
				var bytes = System.Convert.FromBase64String(str);
				var dstr = System.Text.Encoding.GetEncoding(codePage).GetString(bytes);
				this.reader = new StringReader(dstr);
				this.length = dstr.Length;
				this.eof = true;
			} catch (Exception ex) {
				Trace.WriteLine(DateTime.Now.ToString("s") + " " + ex.ToString());
				ValvivexContainer.FailException(ex, "ComHelperTextStream.DecodeBase64");
				throw new ApplicationErrNoException(ex.Message, (short)ComHelperTextStream.Errors.UnexpectedException, ex);
			}
		}

		[DispId(12)]
		public void DecodeBase64AndSaveToFile(String fileName) {
			try {
				String str = this.reader.ReadToEnd();
				var bytes = System.Convert.FromBase64String(str);
				System.IO.File.WriteAllBytes(fileName, bytes);
			} catch (Exception ex) {
				Trace.WriteLine(DateTime.Now.ToString("s") + " " + ex.ToString());
				throw new ApplicationErrNoException(ex.Message, (short)ComHelperTextStream.Errors.UnexpectedException, ex);
			}
		}

		[DispId(1)]
		public void FillFromMethod(String clsidText, Object handle, String propertyName, [Optional] Object p0, [Optional] Object p1, [Optional] Object p2) {
			fillFrom(System.Reflection.BindingFlags.InvokeMethod, handle, propertyName, p0, p1, p2);
		}

		[DispId(2)]
		public void FillFromProperty(String clsidText, Object handle, String propertyName, [Optional] Object p0, [Optional] Object p1, [Optional] Object p2) {
			fillFrom(System.Reflection.BindingFlags.GetProperty, handle, propertyName, p0, p1, p2);
		}

		[DispId(13)]
		public int PushToMsxmlDocument(Object handle) {
			try {
				var t = handle.GetType();
				var guid = t.GUID;
				Object[] _params = { this.ReadToEnd() };
				var o = t.InvokeMember("loadXML", System.Reflection.BindingFlags.InvokeMethod, null, handle, _params);
				// Returns -1 for success, which is the Automation value for true, and 0 otherwise.
				return (o is bool && (bool)o) ? -1 : 0;
			} catch (Exception ex) {
				Trace.WriteLine(DateTime.Now.ToString("s") + " " + ex.ToString());
				throw new ApplicationErrNoException(ex.Message, (short)ComHelperTextStream.Errors.UnexpectedException, ex);
			}
		}

		[DispId(7)]
		public void PushToProperty(Object handle, String propertyName) {
			try {
				var t = handle.GetType();
				var guid = t.GUID;
				Object[] _params = { this.ReadToEnd() };
				t.InvokeMember(propertyName, System.Reflection.BindingFlags.SetProperty, null, handle, _params);
			} catch (Exception ex) {
				Trace.WriteLine(DateTime.Now.ToString("s") + " " + ex.ToString());
				throw new ApplicationErrNoException(ex.Message, (short)ComHelperTextStream.Errors.UnexpectedException, ex);
			}
		}

		[DispId(6)]
		public string ReadToEnd() {
			var s = reader.ReadToEnd();
			this.eof = true;
			return s;
		}

		[DispId(10)]
		public void SaveToFile(String fileName, int codePage = 1250) {
			try {
				using (TextWriter tw = new StreamWriter(fileName, false, System.Text.Encoding.GetEncoding(codePage))) {
					var str = this.reader.ReadToEnd();
					tw.Write(str);
				}
			} catch (Exception ex) {
				Trace.WriteLine(DateTime.Now.ToString("s") + " " + ex.ToString());
				throw new ApplicationErrNoException(ex.Message, (short)ComHelperTextStream.Errors.UnexpectedException, ex);
			}
		}

		[ComVisible(false)]
		void fillFrom(BindingFlags bindingFlags, Object handle, String propertyName, Object p0, Object p1, Object p2) {
			this.length = -1;
			this.eof = true;
			try {
				var t = handle.GetType();
				var guid = t.GUID;
				Object[] _params;
				if (p2 != System.Reflection.Missing.Value) {
					_params = new Object[] { p0, p1, p2 };
				} else {
					if (p1 != System.Reflection.Missing.Value) {
						_params = new Object[] { p0, p1 };
					} else {
						if (p0 != System.Reflection.Missing.Value) {
							_params = new Object[] { p0 };
						} else {
							_params = new Object[] { };
						}
					}
				}
				var o = t.InvokeMember(propertyName, bindingFlags, null, handle, _params);
				// Any result that is not a string, null included, is refused with ResultNotText.
				// In that case the earlier reader stays, but Length is -1 and EOF is true.
				if (o != null && o is String) {
					var s = (String)o;
					this.reader = new StringReader(s);
					this.eof = false;
					this.length = s.Length;
				} else {
					throw new ApplicationErrNoException("Vrácená hodnota není text", (short)ComHelperTextStream.Errors.ResultNotText);
				}
			} catch (ApplicationErrNoException ex0) {
				Trace.WriteLine(DateTime.Now.ToString("s") + " " + ex0.ToString());
				throw;
			} catch (Exception ex) {
				Trace.WriteLine(DateTime.Now.ToString("s") + " " + ex.ToString());
				throw new ApplicationErrNoException(ex.Message, (short)ComHelperTextStream.Errors.UnexpectedException, ex);
			}
		}
	}
}
