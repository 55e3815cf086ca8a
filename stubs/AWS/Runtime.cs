// Replacement for "Amazon S3 for Unity" (AWS SDK for Unity), namespace Amazon.Runtime: the result
// handed to a callback, its callback delegate and the response base class.
using System;
using System.Net;

namespace Amazon.Runtime
{
    public abstract class AmazonWebServiceResponse
    {
        public HttpStatusCode HttpStatusCode { get; set; }
    }

    /// <summary>
    /// The outcome of a call: on success Exception is null; on failure Exception says what went
    /// wrong and Response.HttpStatusCode why.
    /// </summary>
    public class AmazonServiceResult<TRequest, TResponse>
        where TResponse : AmazonWebServiceResponse
    {
        public AmazonServiceResult(TRequest request, TResponse response, Exception exception)
        {
            this.Request = request;
            this.Response = response;
            this.Exception = exception;
        }

        public TRequest Request { get; private set; }
        public TResponse Response { get; private set; }
        public Exception Exception { get; private set; }
    }

    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> responseObject)
        where TResponse : AmazonWebServiceResponse;
}
