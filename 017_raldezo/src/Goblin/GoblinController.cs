/*
 * Exposes a COM-visible facade whose methods forward calls by late binding to one of two COM
 * classes, each identified by a CLSID held in a Guid field. Most methods create a fresh instance
 * from the CLSID and call the method of the same name with the caller's arguments through
 * InvokeMember. They trace entry (+) and exit (-) with a round-trip timestamp when the class
 * switch is on. No COM object is kept between calls, so the only shared state is the two CLSIDs
 * and the static switch. Exceptions from creating or invoking reach the caller, except in
 * DialogUpgradeGetFeedbackRequest and SetStateMelviLix, which catch them.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using valvivex.lib.Helpers;
using NETMSXML2;
using DOMDocument = NETMSXML2.DOMDocument;

namespace raldezo.Goblin
{
    /// <summary>
    /// The fixed Guid gives this class a stable COM identity. Clients that create it by this CLSID
    /// would no longer find it if the value changed.
    /// </summary>
    [ComVisible(true)]
    [Guid("48EBD497-FD86-40AF-ADB8-E7F535D0E630")]
    public class GoblinController : IDisposable
    {
        /// <summary>
        /// CLSID of the COM class that receives the usage, doctor-info, upgrade-dialog, feedback
        /// and state calls.
        /// </summary>
        private Guid dialogUpdateControlerClsid = new Guid("829E7D02-F395-46e0-B2AA-806E5D7E392B");
        /// <summary>
        /// CLSID of the COM class that receives the activation, registration, messaging, status,
        /// capabilities and start/stop calls.
        /// </summary>
        private Guid telemedControlerClsid = new Guid("5B5F9F11-10F7-44F8-8792-7BC332F9E45B");


        /// <summary>
        /// The default value "1" enables tracing unless configuration sets the switch otherwise.
        /// The switch name is the lowercased class name.
        /// </summary>
        private static readonly BooleanSwitch ssIntf = new BooleanSwitch(typeof(GoblinController).Name.ToLowerInvariant(),
                                                                        "Protokoluje rozhranni " +
                                                                        typeof(GoblinController), "1");

        /// <summary>
        /// Passes both documents and the activation code unchanged to Activate on the telemed-CLSID
        /// object. Only the code goes into the trace, not the documents.
        /// </summary>
        public void Activate(DOMDocument xmlRegisterDocument, string activationCode, DOMDocument xmlStartupDocument)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+Activate|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), activationCode));

            // GetTypeFromCLSID returns a type even for an unregistered CLSID, so a missing
            // registration shows up at CreateInstance as a COMException.
            Type typeController = Type.GetTypeFromCLSID(telemedControlerClsid);
            object controller = Activator.CreateInstance(typeController);
            typeController.InvokeMember("Activate", BindingFlags.InvokeMethod, null, controller, new object[] { xmlRegisterDocument, activationCode, xmlStartupDocument });

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-Activate|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), activationCode));
        }

        /// <summary>
        /// Forwards five strings to AppendUsage on the dialog-update object. The date and expiry
        /// stay strings, so their format is whatever the caller supplies.
        /// </summary>
        public void AppendUsage(string prodName, string date, string name, string expiry, string userName)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+Activate|{1}|{2}|{3}|{4}|{5}|{6}", ssIntf.DisplayName, DateTime.Now.ToString("o"), prodName, date, name, expiry, userName));

            Type dialogSyncController = Type.GetTypeFromCLSID(dialogUpdateControlerClsid);
            object dialogSync = Activator.CreateInstance(dialogSyncController);
            // The argument order here must match the COM method's parameter order, because late
            // binding matches them by position.
            dialogSyncController.InvokeMember("AppendUsage", BindingFlags.InvokeMethod, null, dialogSync, new object[] { prodName, date, name, expiry, userName });


            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-Activate|{1}|{2}|{3}|{4}|{5}|{6}", ssIntf.DisplayName, DateTime.Now.ToString("o"), prodName, date, name, expiry, userName));
        }

        /// <summary>
        /// Hands the doctor document to the dialog-update object. The trace carries only
        /// timestamps, never the document content.
        /// </summary>
        public void DialogSetDoctorInfo(DOMDocument doctorInfoDocument)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+DialogSetDoctorInfo|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));

            Type typeController = Type.GetTypeFromCLSID(dialogUpdateControlerClsid);
            object controller = Activator.CreateInstance(typeController);
            typeController.InvokeMember("DialogSetDoctorInfo", BindingFlags.InvokeMethod, null, controller, new object[] { doctorInfoDocument });
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-DialogSetDoctorInfo|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Sends the product code and product document to the dialog-update object. Only the code
        /// is traced.
        /// </summary>
        public void DialogUpgradeGetConfiguration(string productCode, DOMDocument productInfoDocument)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+DialogUpgradeGetConfiguration|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), productCode));

            Type typeController = Type.GetTypeFromCLSID(dialogUpdateControlerClsid);
            object controller = Activator.CreateInstance(typeController);
            typeController.InvokeMember("DialogUpgradeGetConfiguration", BindingFlags.InvokeMethod, null, controller, new object[] { productCode, productInfoDocument });

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-DialogUpgradeGetConfiguration|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), productCode));
        }

        /// <summary>
        /// Unlike most methods here, a failure does not reach the caller. Instead, feedbackDocument
        /// is filled with a fixed fallback, and the timeout is passed through as an int.
        /// </summary>
        public void DialogUpgradeGetFeedbackRequest(string productName, DOMDocument feedbackDocument, int timeout)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+DialogUpgradeGetFeedbackRequest|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), productName, timeout));
            try
            {
                Type typeController = Type.GetTypeFromCLSID(dialogUpdateControlerClsid);
                object controller = Activator.CreateInstance(typeController);
                typeController.InvokeMember("DialogUpgradeGetFeedbackRequest", BindingFlags.InvokeMethod, null, controller, new object[] { productName, feedbackDocument, timeout });
            }
            catch (Exception ex)
            {
                // Loads a fixed SOAP envelope, marked isOnline="true" with an empty cover
                // response, through the document's own load method found by reflection. The markup
                // is passed as a UTF-8 byte array. If this load throws, that exception leaves the
                // method and both following traces are skipped.
                feedbackDocument.GetType().InvokeMember("load", BindingFlags.InvokeMethod, null, feedbackDocument, new object[] { Encoding.UTF8.GetBytes("<goblin isOnline=\"true\"><Envelope xmlns=\"http://schemas.xmlsoap.org/soap/envelope/\"><Body><processInfoCoverResponse xmlns=\"http://feedback.vendor.example/\"><cover /></processInfoCoverResponse></Body></Envelope></goblin>") });


                // The .EX line records the full exception text. The normal exit trace below still
                // follows it.
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-DialogUpgradeGetFeedbackRequest.EX|{1}|{2}|{3}|{4}", ssIntf.DisplayName, DateTime.Now.ToString("o"), productName, timeout, ex.ToString()));
            }
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-DialogUpgradeGetFeedbackRequest|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), productName, timeout));
        }

        /// <summary>
        /// Passes the product document to DialogUpgradeSetConfiguration on the dialog-update
        /// object. Any exception reaches the caller.
        /// </summary>
        public void DialogUpgradeSetConfiguration(DOMDocument productInfoDocument)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+DialogUpgradeSetConfiguration|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));

            Type typeController = Type.GetTypeFromCLSID(dialogUpdateControlerClsid);
            object controller = Activator.CreateInstance(typeController);
            typeController.InvokeMember("DialogUpgradeSetConfiguration", BindingFlags.InvokeMethod, null, controller, new object[] { productInfoDocument });
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-DialogUpgradeSetConfiguration|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Invokes with an empty argument array, so binding fails if the target method has required
        /// parameters.
        /// </summary>
        public void DialogUpgradeStart()
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+DialogUpgradeStart|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));

            Type typeController = Type.GetTypeFromCLSID(dialogUpdateControlerClsid);
            object controller = Activator.CreateInstance(typeController);
            typeController.InvokeMember("DialogUpgradeStart", BindingFlags.InvokeMethod, null, controller, new object[] { });
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-DialogUpgradeStart|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Nothing to release, because no COM instance outlives a single method call.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Forwards the message id to DropMessage on the telemed-CLSID object.
        /// </summary>
        public void DropMessage(string messageId)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+DropMessage|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), messageId));

            Type telemedController = Type.GetTypeFromCLSID(telemedControlerClsid);
            object telemed = Activator.CreateInstance(telemedController);
            telemedController.InvokeMember("DropMessage", BindingFlags.InvokeMethod, null, telemed, new object[] { messageId });

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-DropMessage|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), messageId));
        }

        public void FeadbackSendFile(string fileName)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+FeadbackSendFile|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));

            Type telemedController = Type.GetTypeFromCLSID(dialogUpdateControlerClsid);
            object telemed = Activator.CreateInstance(telemedController);

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-FeadbackSendFile|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Passes the caller's document to GetCapabilities on the telemed-CLSID object. The
        /// parameter name matches GetStatus, but the method invoked is different.
        /// </summary>
        public void GetCapabilities(DOMDocument xmlStatusResultDocument)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+GetCapabilities|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));

            Type telemedController = Type.GetTypeFromCLSID(telemedControlerClsid);
            object telemed = Activator.CreateInstance(telemedController);
            telemedController.InvokeMember("GetCapabilities", BindingFlags.InvokeMethod, null, telemed, new object[] { xmlStatusResultDocument });

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-GetCapabilities|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Despite the local variable names, this call goes to the dialog-update CLSID, not the
        /// telemed one.
        /// </summary>
        public void GetStateMelviLix(string productName, DOMDocument productInfoDocument)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+GetStateMelviLix|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), productName));

            Type telemedController = Type.GetTypeFromCLSID(dialogUpdateControlerClsid);
            object telemed = Activator.CreateInstance(telemedController);
            telemedController.InvokeMember("GetStateMelviLix", BindingFlags.InvokeMethod, null, telemed, new object[] { productName, productInfoDocument });

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-GetStateMelviLix|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), productName));
        }

        /// <summary>
        /// Passes the caller's document to GetStatus on a fresh telemed-CLSID instance.
        /// </summary>
        public void GetStatus(DOMDocument xmlStatusResultDocument)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+GetStatus|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));

            Type telemedController = Type.GetTypeFromCLSID(telemedControlerClsid);
            object telemed = Activator.CreateInstance(telemedController);
            telemedController.InvokeMember("GetStatus", BindingFlags.InvokeMethod, null, telemed, new object[] { xmlStatusResultDocument });

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-GetStatus|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Same argument shape as Register, but it invokes PreRegister. Neither method traces the
        /// documents.
        /// </summary>
        public void PreRegister(DOMDocument xmlRegisterDocument, DOMDocument xmlStartupDocument)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+PreRegister|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));

            Type telemedController = Type.GetTypeFromCLSID(telemedControlerClsid);
            object telemed = Activator.CreateInstance(telemedController);
            telemedController.InvokeMember("PreRegister", BindingFlags.InvokeMethod, null, telemed, new object[] { xmlRegisterDocument, xmlStartupDocument });

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-PreRegister|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Forwards the registration and startup documents to Register on a new telemed-CLSID
        /// instance.
        /// </summary>
        public void Register(DOMDocument xmlRegisterDocument, DOMDocument xmlStartupDocument)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+Register|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));

            Type telemedController = Type.GetTypeFromCLSID(telemedControlerClsid);
            object telemed = Activator.CreateInstance(telemedController);
            telemedController.InvokeMember("Register", BindingFlags.InvokeMethod, null, telemed, new object[] { xmlRegisterDocument, xmlStartupDocument });

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-Register|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Both strings are forwarded as they are. The directory is not checked or created on this
        /// side.
        /// </summary>
        public void SaveMessageFiles(string messageId, string destinationDirectory)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+SaveMessageFiles|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), messageId, destinationDirectory));

            Type telemedController = Type.GetTypeFromCLSID(telemedControlerClsid);
            object telemed = Activator.CreateInstance(telemedController);
            telemedController.InvokeMember("SaveMessageFiles", BindingFlags.InvokeMethod, null, telemed, new object[] { messageId, destinationDirectory });

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-SaveMessageFiles|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), messageId, destinationDirectory));
        }

        /// <summary>
        /// The file list is passed as one unsplit string, so any splitting on semicolons is left to
        /// the COM method.
        /// </summary>
        public void SendMessage(string recipie, string fileNameSemiColonSepList)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+SendMessage|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), recipie, fileNameSemiColonSepList));

            Type telemedController = Type.GetTypeFromCLSID(telemedControlerClsid);
            object telemed = Activator.CreateInstance(telemedController);
            telemedController.InvokeMember("SendMessage", BindingFlags.InvokeMethod, null, telemed, new object[] { recipie, fileNameSemiColonSepList });

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-SendMessage|{1}|{2}|{3}", ssIntf.DisplayName, DateTime.Now.ToString("o"), recipie, fileNameSemiColonSepList));
        }

        /// <summary>
        /// Uses the dialog-update CLSID, like GetStateMelviLix.
        /// </summary>
        public void SetStateMelviLix(DOMDocument productInfoDocument)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+SetStateMelviLix|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));

            try
            {
                Type telemedController = Type.GetTypeFromCLSID(dialogUpdateControlerClsid);
                object telemed = Activator.CreateInstance(telemedController);
                telemedController.InvokeMember("SetStateMelviLix", BindingFlags.InvokeMethod, null, telemed, new object[] { productInfoDocument });
            }
            catch (Exception ex)
            {
                Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-SetStateMelviLix.EX|{1}|{2}", ssIntf.DisplayName, DateTime.Now.ToString("o"), ex.ToString()));
            }

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-SetStateMelviLix|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Forwards the start document to Start on a fresh telemed-CLSID instance.
        /// </summary>
        public void Start(DOMDocument xmlStartDocument)
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+Start|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));

            Type telemedController = Type.GetTypeFromCLSID(telemedControlerClsid);
            object telemed = Activator.CreateInstance(telemedController);
            telemedController.InvokeMember("Start", BindingFlags.InvokeMethod, null, telemed, new object[] { xmlStartDocument });

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-Start|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }

        /// <summary>
        /// Stop creates its own new instance rather than reusing one from Start, since this class
        /// keeps no object between calls.
        /// </summary>
        public void Stop()
        {
            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|+Stop|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));

            Type telemedController = Type.GetTypeFromCLSID(telemedControlerClsid);
            object telemed = Activator.CreateInstance(telemedController);
            telemedController.InvokeMember("Stop", BindingFlags.InvokeMethod, null, telemed, new object[] { });

            Trace.WriteLineIf(ssIntf.Enabled, String.Format("[{0}]|-Stop|{1}", ssIntf.DisplayName, DateTime.Now.ToString("o")));
        }
    }
}
