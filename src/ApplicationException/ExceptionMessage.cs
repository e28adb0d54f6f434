using System.Runtime.Serialization;

namespace HznXenIntegrationBroker.ApplicationException
{
    /// <summary>
    /// The JSON body of an error reply: what ServiceErrorHandler copies from the exception.
    /// </summary>
    [DataContract]
    public class ExceptionMessage
    {
        [DataMember]
        public string Message;

        [DataMember]
        public string ExceptionType;
    }
}
