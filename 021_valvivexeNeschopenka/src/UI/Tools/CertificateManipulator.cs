/*
 * Picks a signing certificate through the shared certificate UI and keeps it together with its
 * parsed subject. The dialog-owner constructor calls SelectSuklCertificateFromLocalStore, which
 * builds a local repository and passes it to SelectCertificateFromRepository. That method shows
 * the selection dialog, then reloads the chosen certificate from the current user's personal store
 * by its thumbprint. ToXml writes the thumbprint into a small config document. Dispose clears the
 * references only once, and the static members share one lazily resolved ICertificateUI.
 */
using valvivex.eNeschopenka.logger;
using valvivex.lib;
using valvivex.lib.Certificates;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Helpers = valvivex.eNeschopenka.UI.Tools.Helpers;

namespace valvivex.eNeschopenka.UI.Tools
{
    [System.Runtime.InteropServices.ComVisible(false)]
  public class CertificateManipulator : IDisposable
  {
    #region Constructor
    /// <summary>
    /// Only parses the given subject text; Certificate stays null.
    /// </summary>
    public CertificateManipulator(string Subject)
    {
      Logger.Method();

      this.Subject = new CertificateSubject(Subject);
    }

    public CertificateManipulator(int dlgOwner, bool showWarning) 
    {
        Logger.Method();

        this.Certificate = SelectSuklCertificateFromLocalStore(dlgOwner);
        // When nothing is chosen or the lookup fails, Subject also stays null, so callers must
        // check Certificate before using either.
        if (Certificate == null)
        {
            if (showWarning)
                MessageBox.Show("Nebyl vybrán žádný certifikát.", "Upozornění", MessageBoxButtons.OK, MessageBoxIcon.Warning);

            Logger.Result(new LoggerParams("certificate", null));
            return;
        }

        Subject = new CertificateSubject(Certificate.Subject);
    }
    #endregion

    #region Publish
    public CertificateSubject Subject { get; set; }
    public X509Certificate2 Certificate { get; private set; }
    public bool Disposed { get; private set; }
    #endregion

    #region Interface IDisposable
    /// <summary>
    /// Repeated calls return at once because of the Disposed flag.
    /// </summary>
    public void Dispose()
    {
      if(Disposed)
        return;
      Disposed = true;
      Subject = null;
      Certificate = null;

      Logger.Result();
    }
    #endregion

    #region Create Certificate
    public X509Certificate2 SelectSuklCertificateFromLocalStore(int dlgOwner)
    {
      X509Certificate2 certificate = null;
        ValvivexContainer appContainer = null;

        // Exceptions are reported through FailException and swallowed, so the method returns null
        // on failure, exactly as when nothing is selected.
        try
        {
            appContainer = new ValvivexContainer();
            ICertificateRepositoryFactory2 localCertReposFactory = appContainer.Resolve<ICertificateRepositoryFactory2>();
            ICertificateRepository localCertificateRepository = localCertReposFactory.CreateLocalCertificateRepository(dlgOwner, "SuklPersonalQulifiedCertificate");
            certificate = SelectCertificateFromRepository(dlgOwner, localCertificateRepository, "Vyberte certifikát pro podpis");
        }
        catch (Exception ex)
        {
            ValvivexContainer.FailException(ex, "App_DispatcherUnhandledException", new System.Diagnostics.StackTrace(true), null, null);
        }
        finally
        {
            // The check covers the case where the container constructor threw before the variable
            // was assigned.
            if (appContainer != null)
                appContainer.Dispose();
        }

        return certificate;
    }

    public X509Certificate2 SelectCertificateFromRepository(int dlgOwner, ICertificateRepository certificateRepository, string caption)
    {
        X509Certificate2 certificate = null;

        ValvivexContainer appContainer = null;

        try
        {
            appContainer = new ValvivexContainer();
            IValvivexCertificateUI2 certificateUI = appContainer.Resolve<IValvivexCertificateUI2>();
            ICertificateSelector certificateSelector = certificateUI.CreateCertificateSelector();
            ICertificateDescriptor certificateDescriptor = certificateUI.SelectCertificateFromRepository(
                new IntPtr(dlgOwner), null, certificateSelector, certificateRepository, caption);

            // A null descriptor means nothing was selected; the method then returns null without
            // opening the store.
            if (certificateDescriptor == null)
                return null;

            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            // The final true keeps only certificates that pass validation, so an expired or
            // untrusted match gives an empty collection and a null result.
            var col = store.Certificates.Find(X509FindType.FindByThumbprint, certificateDescriptor.Thumbprint, true);
            store.Close();

            if (col.Count > 0)
                certificate = col[0];
        }
        finally
        {
            appContainer.Dispose();
        }

        return certificate;
    }
    #endregion
    public XmlDocument ToXml()
    {
      XDocument config = new XDocument(
        new XElement("config")
      );

      // Without a certificate, the result is just an empty config root element.
      if (Certificate != null)
      {
        config.Root.Add(
          new XElement("osobniCertifikat",
            new XElement("hash", Certificate.Thumbprint)
          )
        );
      }

      return config.ToXmlDocument(true);
    }

    #region Static

    #region UI

    private static ICertificateUI _certificateUI;
    internal static ICertificateUI UI
    {
        get
        {
            // Resolved once and cached in a static field, so every caller after the first reuses
            // the same instance.
            if (_certificateUI == null)
                _certificateUI = new ValvivexContainer().Resolve<ICertificateUI>();

            return _certificateUI;
        }
    }

    public static X509Certificate2 SelectCertificate4PersonalStore(X509Certificate2 preferredCertificate, IntPtr dlgOwnerHandle)
    {
        return UI.SelectCertificate4PersonalStore(preferredCertificate, dlgOwnerHandle);
    }

    /// <summary>
    /// Same as the overload above, but takes certificate info as the preferred selection.
    /// </summary>
    public static X509Certificate2 SelectCertificate4PersonalStore(ICertificateInfo preferredCertificate, IntPtr dlgOwnerHandle)
    {
        return UI.SelectCertificate4PersonalStore(preferredCertificate, dlgOwnerHandle);
    }
    #endregion

    #endregion
  }
}
