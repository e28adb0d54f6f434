/*
 * Exception for an invalid Storefront URL, carrying either a shared constant message or one
 * supplied by the caller.
 */
using System;
using HznXenIntegrationBroker.Common;

namespace HznXenIntegrationBroker.ApplicationException
{
    public class InvalidStorefrontURLException : Exception
    {
        public InvalidStorefrontURLException() : base(Const.INVALID_STOREFRONT_URL_EXCEPTION)
        { 
        }

        public InvalidStorefrontURLException(string message):base(message)
        {
        }
    }
}
