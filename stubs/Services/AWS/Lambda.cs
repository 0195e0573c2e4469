// Stand-in for AWS Lambda (Amazon.Lambda): invocations are recorded in aws.json; the functions themselves (pushes to other devices) are not rebuilt.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using Amazon.Lambda.Model;
using Amazon.Runtime;
using ServiceStandIns;

namespace Amazon.Lambda
{
    public class AmazonLambdaException : AmazonServiceException
    {
        public AmazonLambdaException(string message) : base(message)
        {
        }
    }

    public class InvocationType
    {
        /// <summary>
        /// The real type also offers Event and DryRun.
        /// </summary>
        public static readonly InvocationType RequestResponse = new InvocationType("RequestResponse");

        public string Value { get; private set; }

        private InvocationType(string value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return Value;
        }
    }

    public class AmazonLambdaClient : IDisposable
    {
        public AmazonLambdaClient(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        public void InvokeAsync(InvokeRequest request, AmazonServiceCallback<InvokeRequest, InvokeResponse> callback)
        {
            // The function is never run: the call is only appended to lambdaInvocations, and
            // success always gives status 200 with the payload "null", where the real service
            // returns the function's own output.
            ServiceCallbackRunner.Post(() =>
            {
                string failure = AwsState.Update(s =>
                {
                    if (s.serviceDown) return s.failureMessage;
                    s.lambdaInvocations.Add(new LambdaInvocation
                    {
                        functionName = request.FunctionName,
                        payload = request.Payload,
                        invocationType = request.InvocationType == null ? null : request.InvocationType.Value,
                        time = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture)
                    });
                    return null;
                });
                InvokeResponse response = failure != null ? null : new InvokeResponse
                {
                    StatusCode = 200,
                    HttpStatusCode = HttpStatusCode.OK,
                    Payload = new MemoryStream(Encoding.UTF8.GetBytes("null"))
                };
                Exception error = failure != null ? new AmazonLambdaException(failure) : null;
                if (callback != null) callback(new AmazonServiceResult<InvokeRequest, InvokeResponse>(request, response, error));
            });
        }

        public void Dispose()
        {
        }
    }
}

namespace Amazon.Lambda.Model
{
    public class InvokeRequest
    {
        public string FunctionName { get; set; }
        public string Payload { get; set; }
        public InvocationType InvocationType { get; set; }
    }

    public class InvokeResponse : AmazonWebServiceResponse
    {
        public int StatusCode { get; set; }
        public MemoryStream Payload { get; set; }
    }
}
