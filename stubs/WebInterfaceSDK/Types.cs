// Stand-in for the Web Interface SDK over stubs/farm.json: launch parameters, resources and credentials.
namespace com.citrix.wing.types
{
    public enum ClientType
    {
        ICA_30
    }

    public class AppLaunchParams
    {
        internal readonly ClientType clientType;

        public AppLaunchParams(ClientType clientType)
        {
            this.clientType = clientType;
        }
    }

    /// <summary>What launchApp resolved: the resource and the host its session runs on.</summary>
    public class AppLaunchInfo
    {
        internal readonly ResourceInfo resource;
        internal readonly string host;
        internal readonly ClientType clientType;

        internal AppLaunchInfo(ResourceInfo resource, string host, ClientType clientType)
        {
            this.resource = resource;
            this.host = host;
            this.clientType = clientType;
        }
    }

    public class ResourceInfo
    {
        private readonly string id;
        private readonly string displayName;

        internal ResourceInfo(string id, string displayName)
        {
            this.id = id;
            this.displayName = displayName;
        }

        public string getId()
        {
            return id;
        }

        public string getDisplayName()
        {
            return displayName;
        }
    }

    public class ResourceInfoSet
    {
        private readonly ResourceInfo[] resources;

        internal ResourceInfoSet(ResourceInfo[] resources)
        {
            this.resources = resources;
        }

        public ResourceInfo[] getResources()
        {
            return (ResourceInfo[])resources.Clone();
        }
    }
}

namespace com.citrix.authentication.tokens
{
    public interface AccessToken
    {
    }

    public class UserDomainPasswordCredentials : AccessToken
    {
        internal readonly string user;
        internal readonly string domain;
        internal readonly string password;

        public UserDomainPasswordCredentials(string user, string domain, string password)
        {
            this.user = user;
            this.domain = domain;
            this.password = password;
        }
    }

    public class AccessTokenValidationResult
    {
        private readonly bool success;

        internal AccessTokenValidationResult(bool success)
        {
            this.success = success;
        }

        public bool isSuccess()
        {
            return success;
        }
    }

    public class AccessTokenValidity
    {
        private readonly AccessTokenValidationResult result;

        internal AccessTokenValidity(bool success)
        {
            result = new AccessTokenValidationResult(success);
        }

        public AccessTokenValidationResult getValidationResult()
        {
            return result;
        }
    }
}
