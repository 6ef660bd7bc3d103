using System;
using System.Runtime.Serialization;

namespace EPlatby.Communication
{
  /// <summary>
  /// User exception.
  /// </summary>
  [Serializable]
  public class ServiceResponseUserException : VALVIVEX.Tools.Exceptions.UserException
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ServiceResponseUserException"/> class.
    /// </summary>
    /// <param name="response">The response.</param>
    public ServiceResponseUserException(ServiceResponse response) : base(GetMessage(response))
    {
      this.Response = response;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ServiceResponseUserException"/> class.
    /// </summary>
    /// <param name="info">Serialized.</param>
    /// <param name="context">Context.</param>
    protected ServiceResponseUserException(SerializationInfo info, StreamingContext context) : base(info, context)
    {
      this.Response = (ServiceResponse)this.Data["Response"];
    }

    /// <summary>
    /// Sets the <see cref="T:System.Runtime.Serialization.SerializationInfo" /> with information about the exception.
    /// </summary>
    /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
    /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext" /> that contains contextual information about the source or destination.</param>
    /// <exception cref="T:System.ArgumentNullException">The <paramref name="info" /> parameter is a null reference (Nothing in Visual Basic).</exception>
    /// <PermissionSet>
    ///   <IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" />
    /// </PermissionSet>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      this.Data["Response"] = this.Response;
      base.GetObjectData(info, context);
    }

    /// <summary>
    /// Gets the response.
    /// </summary>
    /// <value>The response.</value>
    public ServiceResponse Response { get; private set; }

    /// <summary>
    /// Gets the message.
    /// </summary>
    /// <param name="response">The response.</param>
    /// <returns>Message.</returns>
    private static string GetMessage(ServiceResponse response)
    {
      string message = ETrzby.Properties.Resources.EP_TRANSACTION_FAILED;

      bool hasMeaningfulMessage = false;

      if (response != null)
      {
        if (response.RequestType == ServiceRequestTypeEnum.Diagnosis)
          message = ETrzby.Properties.Resources.EP_DIAGNOSTICS_FAILED;

        if (response.Tender?.Authorisation != null)
        {
          string responseCode = response.Tender.Authorisation.ResponseCode;
          if ((responseCode != null) && ((responseCode = responseCode.Trim()) != string.Empty))
          {
            // Check for translation
            string translated = Helper.GetTranslatedErrorMessage(responseCode);
            if (!string.IsNullOrWhiteSpace(translated))
            {
              message += " " + translated;
              hasMeaningfulMessage = true;
            }
            else
            {
              string errorMessage = Helper.GetErrorMessage(responseCode);
              if (!string.IsNullOrWhiteSpace(errorMessage))
              {
                message += " " + string.Format(ETrzby.Properties.Resources.EP_TERMINAL_RETURNED_ERROR_0_1, responseCode, errorMessage);
                hasMeaningfulMessage = true;
              }
              else
              {
                message += " " + string.Format(ETrzby.Properties.Resources.EP_TERMINAL_RETURNED_ERROR_0, responseCode);
                hasMeaningfulMessage = true;
              }
            }

            if (!message.EndsWith("."))
              message += ".";
          }
        }
      }

      if (!hasMeaningfulMessage)
        message += " " + ETrzby.Properties.Resources.EP_UNKNOWN_REASON_FAILURE;

      return message;
    }
  }
}
