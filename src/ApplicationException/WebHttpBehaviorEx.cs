using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;

namespace HznXenIntegrationBroker.ApplicationException
{
    /// <summary>
    /// Web behavior whose server errors go to ServiceErrorHandler (HTTP 400 with a JSON
    /// ExceptionMessage), and whose query strings may carry a list of strings as one
    /// comma-separated value. An argument left out of the query string arrives as null.
    /// </summary>
    public class WebHttpBehaviorEx : WebHttpBehavior
    {
        protected override void AddServerErrorHandlers(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Clear();
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(new ServiceErrorHandler());
        }

        protected override IDispatchMessageFormatter GetRequestDispatchFormatter(OperationDescription operationDescription, ServiceEndpoint endpoint)
        {
            return new AbsentQueryValueFormatter(base.GetRequestDispatchFormatter(operationDescription, endpoint), operationDescription);
        }

        protected override QueryStringConverter GetQueryStringConverter(OperationDescription operationDescription)
        {
            return new StringListQueryStringConverter();
        }

        /// <summary>
        /// Converts "a,b" to a list of "a" and "b", and "" to an empty list; an absent value stays null.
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
                return parameter == null ? null : new List<string>(parameter.Split(new[] { Common.Const.COMMA_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries));
            }
        }
    
        /// <summary>
        /// Mono's formatter reads every argument that the query string leaves out from the request
        /// body, which holds at most the one body argument. So the absent ones are sent on as empty
        /// query values and handed to the operation as null.
        /// </summary>
        private class AbsentQueryValueFormatter : IDispatchMessageFormatter
        {
            private readonly IDispatchMessageFormatter inner;
            private readonly OperationDescription operation;
            private readonly string[] queryNames;

            public AbsentQueryValueFormatter(IDispatchMessageFormatter inner, OperationDescription operation)
            {
                this.inner = inner;
                this.operation = operation;
                WebGetAttribute get = operation.Behaviors.Find<WebGetAttribute>();
                WebInvokeAttribute invoke = operation.Behaviors.Find<WebInvokeAttribute>();
                string template = (get != null ? get.UriTemplate : invoke != null ? invoke.UriTemplate : null) ?? string.Empty;
                int query = template.IndexOf('?');
                queryNames = query < 0 ? new string[0] : template.Substring(query + 1).Split('&').Select(pair => pair.Split('=')[0]).ToArray();
            }

            public void DeserializeRequest(Message message, object[] parameters)
            {
                UriBuilder to = new UriBuilder(message.Headers.To);
                string query = to.Query.TrimStart('?');
                HashSet<string> present = new HashSet<string>(query.Split('&').Select(pair => Uri.UnescapeDataString(pair.Split('=')[0])), StringComparer.OrdinalIgnoreCase);
                string[] absent = queryNames.Where(name => !present.Contains(name)).ToArray();
                to.Query = String.Join("&", new[] { query }.Concat(absent.Select(name => name + "=")).Where(pair => pair.Length > 0));
                message.Headers.To = to.Uri;
                inner.DeserializeRequest(message, parameters);
                List<MessagePartDescription> parts = operation.Messages[0].Body.Parts.ToList();
                for (int i = 0; i < parts.Count && i < parameters.Length; i++)
                {
                    if (absent.Contains(parts[i].Name, StringComparer.OrdinalIgnoreCase))
                    {
                        parameters[i] = null;
                    }
                }
            }

            public Message SerializeReply(MessageVersion messageVersion, object[] parameters, object result)
            {
                return inner.SerializeReply(messageVersion, parameters, result);
            }
        }
    }
}
