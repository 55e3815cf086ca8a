// Replacement for "Amazon S3 for Unity" (AWS SDK for Unity), namespace Amazon.S3.Model: the
// requests and responses CloudStorageManager uses.
using System;
using System.Collections.Generic;
using System.IO;
using Amazon.Runtime;

namespace Amazon.S3.Model
{
    public class S3Bucket
    {
        public string BucketName { get; set; }
        public DateTime CreationDate { get; set; }
    }

    public class ListBucketsRequest
    {
    }

    public class ListBucketsResponse : AmazonWebServiceResponse
    {
        public List<S3Bucket> Buckets { get; set; } = new List<S3Bucket>();
    }

    public class GetObjectRequest
    {
        public string BucketName { get; set; }
        public string Key { get; set; }
    }

    public class GetObjectResponse : AmazonWebServiceResponse
    {
        /// <summary>
        /// The object's content; null when the get failed.
        /// </summary>
        public Stream ResponseStream { get; set; }
    }

    public class PostObjectRequest
    {
        public string Bucket { get; set; }
        public string Key { get; set; }
        public Stream InputStream { get; set; }
        public S3CannedACL CannedACL { get; set; }
        public Dictionary<string, string> Metadata { get; set; } = new Dictionary<string, string>();
    }

    public class PostObjectResponse : AmazonWebServiceResponse
    {
    }

    /// <summary>
    /// Only Key is carried; the SDK's S3Object also gives Size, LastModified and ETag, which are
    /// not present in this stub.
    /// </summary>
    public class S3Object
    {
        public string Key { get; set; }
    }

    public class ListObjectsRequest
    {
        public string BucketName { get; set; }
    }

    public class ListObjectsResponse : AmazonWebServiceResponse
    {
        public List<S3Object> S3Objects { get; set; } = new List<S3Object>();
    }

    public class KeyVersion
    {
        public string Key { get; set; }
    }

    public class DeletedObject
    {
        public string Key { get; set; }
    }

    public class DeleteObjectsRequest
    {
        public string BucketName { get; set; }
        public List<KeyVersion> Objects { get; set; } = new List<KeyVersion>();
    }

    public class DeleteObjectsResponse : AmazonWebServiceResponse
    {
        public List<DeletedObject> DeletedObjects { get; set; } = new List<DeletedObject>();
    }
}
