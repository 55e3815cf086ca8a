// Replacement for "Amazon S3 for Unity" (AWS SDK for Unity), namespace Amazon.S3: the client, its
// interface, the canned ACL and the exception. A bucket is a folder under <persistentDataPath>/s3; an object is
// a file in it, with its metadata beside it in "<key>.metadata.json". Each callback comes on the
// next frame of the player loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Amazon.Runtime;
using Amazon.S3.Model;
using Newtonsoft.Json;
using UnityEngine;

namespace Amazon.S3
{
    public interface IAmazonS3
    {
        void ListBucketsAsync(ListBucketsRequest request, AmazonServiceCallback<ListBucketsRequest, ListBucketsResponse> callback);
        void GetObjectAsync(string bucketName, string key, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback);
        void PostObjectAsync(PostObjectRequest request, AmazonServiceCallback<PostObjectRequest, PostObjectResponse> callback);
        void ListObjectsAsync(ListObjectsRequest request, AmazonServiceCallback<ListObjectsRequest, ListObjectsResponse> callback);
        void DeleteObjectsAsync(DeleteObjectsRequest request, AmazonServiceCallback<DeleteObjectsRequest, DeleteObjectsResponse> callback);
    }

    public sealed class S3CannedACL
    {
        public static readonly S3CannedACL PublicRead = new S3CannedACL("public-read");

        private S3CannedACL(string value)
        {
            this.Value = value;
        }

        public string Value { get; private set; }
    }

    public class AmazonS3Exception : Exception
    {
        public AmazonS3Exception(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }

    public class AmazonS3Client : IAmazonS3
    {
        private const string MetadataSuffix = ".metadata.json";

        /// <summary>
        /// The credentials and region are taken and not used: everything stays on this machine.
        /// </summary>
        public AmazonS3Client(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
        {
        }

        private static string Root
        {
            get { return Path.Combine(Application.persistentDataPath, "s3"); }
        }

        public void ListBucketsAsync(ListBucketsRequest request, AmazonServiceCallback<ListBucketsRequest, ListBucketsResponse> callback)
        {
            ListBucketsResponse response = new ListBucketsResponse();
            Exception exception = Run(response, () =>
            {
                if (!Directory.Exists(Root))
                {
                    return;
                }
                foreach (string folder in Directory.GetDirectories(Root).OrderBy(f => f, StringComparer.Ordinal))
                {
                    response.Buckets.Add(new S3Bucket
                    {
                        BucketName = Path.GetFileName(folder),
                        CreationDate = Directory.GetCreationTime(folder)
                    });
                }
            });
            Deliver(callback, request, response, exception);
        }

        public void GetObjectAsync(string bucketName, string key, AmazonServiceCallback<GetObjectRequest, GetObjectResponse> callback)
        {
            GetObjectRequest request = new GetObjectRequest { BucketName = bucketName, Key = key };
            GetObjectResponse response = new GetObjectResponse();
            Exception exception = Run(response, () =>
            {
                string file = ObjectPath(ExistingBucket(bucketName), key);
                if (!File.Exists(file))
                {
                    throw new S3Failure(HttpStatusCode.NotFound, "No such key: " + key);
                }
                response.ResponseStream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            });
            Deliver(callback, request, response, exception);
        }

        /// <summary>
        /// Writes the stream to "&lt;bucket&gt;/&lt;key&gt;" (making the bucket folder when needed) and
        /// the metadata beside it, then disposes the stream, whatever the outcome.
        /// </summary>
        public void PostObjectAsync(PostObjectRequest request, AmazonServiceCallback<PostObjectRequest, PostObjectResponse> callback)
        {
            PostObjectResponse response = new PostObjectResponse();
            Exception exception = Run(response, () =>
            {
                try
                {
                    if (request.InputStream == null)
                    {
                        throw new S3Failure(HttpStatusCode.BadRequest, "No InputStream to post.");
                    }
                    // Posting to a bucket that has no folder yet creates it through the directory
                    // call below, unlike Amazon S3, which fails with NoSuchBucket;
                    // request.CannedACL is never read, so PublicRead sets nothing here, while S3
                    // applies it to the object.
                    string bucket = BucketPath(request.Bucket);
                    string file = ObjectPath(bucket, request.Key);
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    using (FileStream output = new FileStream(file, FileMode.Create, FileAccess.Write))
                    {
                        request.InputStream.CopyTo(output);
                    }
                    File.WriteAllText(file + MetadataSuffix, JsonConvert.SerializeObject(request.Metadata ?? new Dictionary<string, string>(), Formatting.Indented));
                }
                finally
                {
                    request.InputStream?.Dispose();
                }
            });
            Deliver(callback, request, response, exception);
        }

        /// <summary>
        /// The keys of the objects in the bucket (not their metadata files), in ordinal order.
        /// </summary>
        public void ListObjectsAsync(ListObjectsRequest request, AmazonServiceCallback<ListObjectsRequest, ListObjectsResponse> callback)
        {
            ListObjectsResponse response = new ListObjectsResponse();
            Exception exception = Run(response, () =>
            {
                string bucket = ExistingBucket(request.BucketName);
                // Every key comes back in one response, unlike Amazon S3, which returns at most
                // 1,000 keys a call and marks the listing as truncated when more remain.
                IEnumerable<string> keys = Directory.GetFiles(bucket, "*", SearchOption.AllDirectories)
                    .Where(f => !f.EndsWith(MetadataSuffix, StringComparison.Ordinal))
                    .Select(f => Path.GetRelativePath(bucket, f).Replace(Path.DirectorySeparatorChar, '/'))
                    .OrderBy(k => k, StringComparer.Ordinal);
                foreach (string key in keys)
                {
                    response.S3Objects.Add(new S3Object { Key = key });
                }
            });
            Deliver(callback, request, response, exception);
        }

        /// <summary>
        /// Deletes the objects and their metadata. When one of the keys is missing nothing is
        /// deleted and the result is NotFound.
        /// </summary>
        public void DeleteObjectsAsync(DeleteObjectsRequest request, AmazonServiceCallback<DeleteObjectsRequest, DeleteObjectsResponse> callback)
        {
            DeleteObjectsResponse response = new DeleteObjectsResponse();
            Exception exception = Run(response, () =>
            {
                string bucket = ExistingBucket(request.BucketName);
                List<KeyVersion> objects = request.Objects ?? new List<KeyVersion>();
                foreach (KeyVersion keyVersion in objects)
                {
                    // A missing key fails the whole batch here with NotFound before anything is
                    // deleted; Amazon S3 instead reports a key that does not exist as deleted.
                    if (!File.Exists(ObjectPath(bucket, keyVersion.Key)))
                    {
                        throw new S3Failure(HttpStatusCode.NotFound, "No such key: " + keyVersion.Key);
                    }
                }
                foreach (KeyVersion keyVersion in objects)
                {
                    string file = ObjectPath(bucket, keyVersion.Key);
                    File.Delete(file);
                    File.Delete(file + MetadataSuffix);
                    response.DeletedObjects.Add(new DeletedObject { Key = keyVersion.Key });
                }
            });
            Deliver(callback, request, response, exception);
        }

        /// <summary>
        /// Runs the work and turns a failure into an AmazonS3Exception, setting the response's
        /// status code either way.
        /// </summary>
        private static Exception Run(AmazonWebServiceResponse response, Action work)
        {
            try
            {
                work();
                response.HttpStatusCode = HttpStatusCode.OK;
                return null;
            }
            catch (S3Failure e)
            {
                response.HttpStatusCode = e.StatusCode;
                return new AmazonS3Exception(e.Message);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is NotSupportedException)
            {
                response.HttpStatusCode = HttpStatusCode.InternalServerError;
                return new AmazonS3Exception(e.Message, e);
            }
        }

        private static void Deliver<TRequest, TResponse>(AmazonServiceCallback<TRequest, TResponse> callback, TRequest request, TResponse response, Exception exception)
            where TResponse : AmazonWebServiceResponse
        {
            if (callback == null)
            {
                return;
            }
            AmazonServiceResult<TRequest, TResponse> result = new AmazonServiceResult<TRequest, TResponse>(request, response, exception);
            Engine.RunNextFrame(() => callback(result));
        }

        /// <summary>
        /// The bucket's folder; a name that is empty or not a single folder name is BadRequest.
        /// </summary>
        private static string BucketPath(string bucketName)
        {
            // Amazon S3 also rejects names outside 3 to 63 lowercase letters, digits, dots and
            // hyphens; this stub accepts any other name, so one S3 would refuse, such as a name
            // with capitals, still works here.
            if (string.IsNullOrEmpty(bucketName) || bucketName == "." || bucketName == ".."
                || bucketName.IndexOfAny(new[] { '/', '\\' }) >= 0)
            {
                throw new S3Failure(HttpStatusCode.BadRequest, "Invalid bucket name: " + bucketName);
            }
            return Path.Combine(Root, bucketName);
        }

        private static string ExistingBucket(string bucketName)
        {
            string bucket = BucketPath(bucketName);
            if (!Directory.Exists(bucket))
            {
                throw new S3Failure(HttpStatusCode.NotFound, "No such bucket: " + bucketName);
            }
            return bucket;
        }

        /// <summary>
        /// The object's file; a key that is empty or leads outside the bucket is BadRequest.
        /// </summary>
        private static string ObjectPath(string bucket, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new S3Failure(HttpStatusCode.BadRequest, "Empty key.");
            }
            string bucketFull = Path.GetFullPath(bucket) + Path.DirectorySeparatorChar;
            // Keys are resolved as file paths, so keys Amazon S3 keeps apart, such as "a/./b" and
            // "a/b", name the same file here, and a key whose ".." climbs out of the bucket is
            // refused, though S3 stores any key as plain text.
            string file = Path.GetFullPath(Path.Combine(bucket, key));
            if (!file.StartsWith(bucketFull, StringComparison.Ordinal))
            {
                throw new S3Failure(HttpStatusCode.BadRequest, "Invalid key: " + key);
            }
            return file;
        }

        private sealed class S3Failure : Exception
        {
            public S3Failure(HttpStatusCode statusCode, string message)
                : base(message)
            {
                this.StatusCode = statusCode;
            }

            public HttpStatusCode StatusCode { get; private set; }
        }
    }
}
