/*
 * Collects text piece by piece for a COM caller and hands it back either as a plain string or
 * packed into a ComHelperTextStream. Append and AppendLine grow one shared StringBuilder, and
 * Length reports its current size. Build and BuildBase64 take a snapshot into a new stream without
 * clearing the builder, so later appends add to the same text and a repeat build includes
 * everything so far. BuildBase64 first turns the text into bytes using the given code page and
 * then base64-encodes those bytes.
 */
using valvivex.lib;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace dialogfrmtools {
	[Guid("3E01C178-2DB4-43EC-8FA2-2E13251A348D")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ComHelperTextStreamBuilder {
		private StringBuilder stringBuilder = new StringBuilder();

		[DispId(2)]
		public ComHelperTextStream Build {
			get {
				var text = stringBuilder.ToString();
				return new ComHelperTextStream(text);
			}
		}

		[DispId(3)]
		public int Length { get { return this.stringBuilder.Length; } }

		public void Append(String text) {
			stringBuilder.Append(text);
		}

		[DispId(1)]
		public void AppendLine(String line) {
			stringBuilder.AppendLine(line);
		}

		/// <summary>
		/// The code page decides the bytes, so the reader must decode with the same one:
		/// DecodeBase64 falls back to 1250. Failures are reported through
		/// ValvivexContainer.FailException and then rethrown unchanged.
		/// </summary>
		public ComHelperTextStream BuildBase64(int encodingId) {
			try {
				var text = stringBuilder.ToString();
				var encoding = Encoding.GetEncoding(encodingId);
				var bytes = encoding.GetBytes(text);
				var base64 = Convert.ToBase64String(bytes);
				return new ComHelperTextStream(base64);
			} catch (Exception ex) {
				ValvivexContainer.FailException(ex, "Selhala konverze do BASE64");
				throw;
			}
		}


		[DispId(4)]
		public String ToString(int requestedLength = -1) {
			var result = (String)null;
			var text = stringBuilder.ToString();
			if (text == null) {
				result = "";
			} else if (requestedLength >= 0 && text.Length > requestedLength) {
				result = text.Substring(0, requestedLength);
			} else {
				result = text;
			}
			return result;
		}
	}
}
