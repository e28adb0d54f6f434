using System;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.Web;
using System.Runtime.Serialization.Json;
using HznXenIntegrationBroker.Common;

namespace HznXenIntegrationBroker.ApplicationException
{
  /// <summary>
  /// This class is a handler for the exceptions 
  /// </summary>
  public class ServiceErrorHandler : IErrorHandler
  {
      private static Logger log = Logger.getLogger(typeof(ServiceErrorHandler).FullName);

      #region IErrorHandler Members

      /// <summary>
      /// Runs after ProvideFault has already built the reply; returning true marks the error as
      /// handled.
      /// </summary>
      public bool HandleError(Exception error)
      {
          // Return true if we don't want WCF plumbing to do anything else with the exception
          return true;
      }

      public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
      {
          // We can provide the fault to return to our caller 
          log.Error(error);
          // Message and type name are copied into the reply; the stack trace stays in the log.
          ExceptionMessage resultError = new ExceptionMessage();

          resultError.Message = error.Message;
          resultError.ExceptionType = error.GetType().ToString();

          // The body is serialized with the JSON serializer for the reply's own type, so a field
          // added to ExceptionMessage must be serializable too.
          fault = Message.CreateMessage(version, "", resultError, new DataContractJsonSerializer(resultError.GetType()));

          //Let the WebContentTypeMapper pick an encoder
          WebBodyFormatMessageProperty jsonFormat = new WebBodyFormatMessageProperty(WebContentFormat.Json); 
          // Without this property the web encoder would not know to write the body as JSON.
          fault.Properties.Add(WebBodyFormatMessageProperty.Name, jsonFormat); 

          //Set the HTTP status code
          HttpResponseMessageProperty httpResp = new HttpResponseMessageProperty();
          //setting status code to BadRequest also enables Soap or JS client 
          //to distinguish between a success and failure call
          httpResp.StatusCode = System.Net.HttpStatusCode.BadRequest;
          // add a new header to identify a JSON response
          httpResp.Headers[System.Net.HttpResponseHeader.ContentType] = Const.APPLICAION_JSON;
          // Every fault, whatever its exception type, gets status 400 and this header, so callers
          // cannot tell failures apart by status alone.
          httpResp.Headers.Add("jsonerror", "true");
          httpResp.StatusDescription = "See fault object for more information.";
          // The HTTP settings take effect only once attached to the fault message.
          fault.Properties.Add(HttpResponseMessageProperty.Name, httpResp); 


      }

      #endregion
  }
}
