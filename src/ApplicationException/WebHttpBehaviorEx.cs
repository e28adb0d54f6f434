using System;
using System.Collections.Generic;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace HznXenIntegrationBroker.ApplicationException
{
    /// <summary>
    /// Web behavior whose server errors go to ServiceErrorHandler (HTTP 400 with a JSON
    /// ExceptionMessage), and whose query strings may carry a list of strings as one
    /// comma-separated value.
    /// </summary>
    public class WebHttpBehaviorEx : WebHttpBehavior
    {
        protected override void AddServerErrorHandlers(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Clear();
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(new ServiceErrorHandler());
        }

        protected override QueryStringConverter GetQueryStringConverter(OperationDescription operationDescription)
        {
            return new StringListQueryStringConverter();
        }

        /// <summary>
        /// Converts "a,b" to a list of "a" and "b"; an absent value stays null.
        /// </summary>
        private class StringListQueryStringConverter : QueryStringConverter
        {
            public override bool CanConvert(Type type)
            {
                return type == typeof(List<string>) || base.CanConvert(type);
            }

            public override object ConvertStringToValue(string parameter, Type parameterType)
            {
                if (parameterType != typeof(List<string>))
                {
                    return base.ConvertStringToValue(parameter, parameterType);
                }
                return parameter == null ? null : new List<string>(parameter.Split(Common.Const.COMMA_SEPARATOR));
            }
        }
    }
}
