// Stand-in for the AWS Mobile SDK for Unity core (Amazon, Amazon.Runtime, Amazon.CognitoIdentity): regions, logins, results, exceptions; state in aws.json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Amazon.CognitoSync.SyncManager;
using Amazon.DynamoDBv2.Model;
using ServiceStandIns;
using UnityEngine;

namespace Amazon
{
    public enum LoggingOptions
    {
        None,
        UnityLogger
    }

    public class LoggingConfig
    {
        public LoggingOptions LogTo { get; set; }
    }

    public static class AWSConfigs
    {
        public static readonly LoggingConfig LoggingConfig = new LoggingConfig();
    }

    public static class UnityInitializer
    {
        public static GameObject AttachedObject { get; private set; }

        /// <summary>
        /// Only the object is stored; the real initializer sets up the SDK's Unity support on it.
        /// </summary>
        public static void AttachToGameObject(GameObject gameObject)
        {
            AttachedObject = gameObject;
        }
    }

    public class RegionEndpoint
    {
        /// <summary>
        /// Only this one region exists here; the real RegionEndpoint defines a field for each AWS
        /// region.
        /// </summary>
        public static readonly RegionEndpoint USEast2 = new RegionEndpoint("us-east-2");

        public string SystemName { get; private set; }

        private RegionEndpoint(string systemName)
        {
            SystemName = systemName;
        }

        public override string ToString()
        {
            return SystemName;
        }
    }

    internal class AwsState
    {
        public const string FileName = "aws.json";

        public bool serviceDown = false;
        public string failureMessage = "Unable to reach the service: the service is unavailable";
        public string cachedIdentity;
        // identity -> dataset -> key -> record
        public Dictionary<string, Dictionary<string, Dictionary<string, CognitoRecordState>>> remote = new Dictionary<string, Dictionary<string, Dictionary<string, CognitoRecordState>>>();
        public Dictionary<string, Dictionary<string, Dictionary<string, CognitoRecordState>>> local = new Dictionary<string, Dictionary<string, Dictionary<string, CognitoRecordState>>>();
        public Dictionary<string, List<Dictionary<string, AttributeValue>>> tables = new Dictionary<string, List<Dictionary<string, AttributeValue>>>();
        public Dictionary<string, List<string>> tableKeys = new Dictionary<string, List<string>>();
        public List<LambdaInvocation> lambdaInvocations = new List<LambdaInvocation>();

        public static AwsState Load()
        {
            AwsState s = ServiceState.Load<AwsState>(FileName);
            if (!s.tables.ContainsKey("fcm")) s.tables["fcm"] = new List<Dictionary<string, AttributeValue>>();
            if (!s.tables.ContainsKey("leaderboard")) s.tables["leaderboard"] = new List<Dictionary<string, AttributeValue>>();
            if (!s.tableKeys.ContainsKey("fcm")) s.tableKeys["fcm"] = new List<string> { "uid", "token" };
            if (!s.tableKeys.ContainsKey("leaderboard")) s.tableKeys["leaderboard"] = new List<string> { "uid" };
            return s;
        }

        public static T Update<T>(Func<AwsState, T> change)
        {
            lock (ServiceState.Sync)
            {
                AwsState s = Load();
                T result = change(s);
                ServiceState.Save(FileName, s);
                return result;
            }
        }

        public Dictionary<string, CognitoRecordState> Records(Dictionary<string, Dictionary<string, Dictionary<string, CognitoRecordState>>> store, string identity, string dataset)
        {
            Dictionary<string, Dictionary<string, CognitoRecordState>> sets;
            if (!store.TryGetValue(identity, out sets)) store[identity] = sets = new Dictionary<string, Dictionary<string, CognitoRecordState>>();
            Dictionary<string, CognitoRecordState> records;
            if (!sets.TryGetValue(dataset, out records)) sets[dataset] = records = new Dictionary<string, CognitoRecordState>();
            return records;
        }
    }

    internal class CognitoRecordState
    {
        public string value;
        public long syncCount;
        public bool dirty;
    }

    internal class LambdaInvocation
    {
        public string functionName;
        public string payload;
        public string invocationType;
        public string time;
    }
}

namespace Amazon.Runtime
{
    public abstract class AWSCredentials
    {
    }

    public class AmazonWebServiceResponse
    {
        public HttpStatusCode HttpStatusCode { get; set; }
    }

    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject);

    public class AmazonServiceResult<TRequest, TResponse>
    {
        public TRequest Request { get; private set; }
        public TResponse Response { get; private set; }
        public Exception Exception { get; private set; }

        public AmazonServiceResult(TRequest request, TResponse response, Exception exception)
        {
            Request = request;
            Response = response;
            Exception = exception;
        }
    }

    public class AmazonClientException : Exception
    {
        public AmazonClientException(string message) : base(message)
        {
        }
    }

    public class AmazonServiceException : Exception
    {
        public HttpStatusCode StatusCode { get; private set; }

        public AmazonServiceException(string message, HttpStatusCode statusCode = HttpStatusCode.ServiceUnavailable) : base(message)
        {
            StatusCode = statusCode;
        }
    }

    public class AmazonUnmarshallingException : AmazonServiceException
    {
        public AmazonUnmarshallingException(string message) : base(message, HttpStatusCode.InternalServerError)
        {
        }
    }

    public class AmazonDateTimeUnmarshallingException : AmazonUnmarshallingException
    {
        public AmazonDateTimeUnmarshallingException(string message) : base(message)
        {
        }
    }
}

namespace Amazon.Util.Internal.PlatformServices
{
    public interface INetworkReachability
    {
    }
}

namespace Amazon.CognitoIdentity
{
    public class AmazonCognitoIdentityException : Amazon.Runtime.AmazonServiceException
    {
        public AmazonCognitoIdentityException(string message) : base(message)
        {
        }
    }

    public class CognitoAWSCredentials : Amazon.Runtime.AWSCredentials
    {
        private readonly Dictionary<string, string> _logins = new Dictionary<string, string>();

        public string IdentityPoolId { get; private set; }
        public RegionEndpoint Region { get; private set; }

        /// <summary>
        /// The real credentials obtain an identity ID from the Cognito Identity service for this
        /// pool; here no call is made and IdentityKey is built locally from the sorted logins, so
        /// logins b=t2 and a=t1 give "a:t1|b:t2".
        /// </summary>
        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            IdentityPoolId = identityPoolId;
            Region = region;
        }

        // The identity the datasets are kept under: the logins when there are any, else the one cached on this device.
        internal string IdentityKey
        {
            get
            {
                lock (_logins)
                {
                    if (_logins.Count > 0)
                    {
                        return string.Join("|", _logins.OrderBy(l => l.Key).Select(l => l.Key + ":" + l.Value));
                    }
                }
                string cached = AwsState.Load().cachedIdentity;
                return string.IsNullOrEmpty(cached) ? "unauthenticated" : cached;
            }
        }

        public void AddLogin(string providerName, string token)
        {
            lock (_logins)
            {
                _logins[providerName] = token;
            }
            string key = IdentityKey;
            AwsState.Update(s => s.cachedIdentity = key);
        }

        public void RemoveLogin(string providerName)
        {
            lock (_logins)
            {
                _logins.Remove(providerName);
            }
        }

        public void Clear()
        {
            lock (_logins)
            {
                _logins.Clear();
            }
            AwsState.Update(s => s.cachedIdentity = null);
        }

        public override string ToString()
        {
            return "CognitoAWSCredentials(" + IdentityPoolId + ", " + IdentityKey + ")";
        }
    }
}

namespace Amazon.CognitoIdentity.Model
{
    internal static class NamespaceMarker
    {
    }
}
