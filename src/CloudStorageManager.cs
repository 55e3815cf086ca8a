/*
 * Uploads local files to an S3 bucket one at a time and keeps the pending paths in PlayerPrefs, so
 * uploads can resume on a later start. PostFile queues a path and calls PostObject, which runs
 * only on a local-area network and only while no other upload is in flight. OnPostCallback clears
 * the busy flag. On success it deletes the local file, drops the path from the queue and posts the
 * next one, so queued files upload in a chain. The upload name and metadata come from
 * S3MetadataController through the file path.
 */
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CloudStorageManager : Singleton<CloudStorageManager>
{
	public const string AccessId = "YOUR_AWS_ACCESS_KEY_ID";

	public const string AccessSecret = "YOUR_AWS_SECRET_ACCESS_KEY";

	public const string BucketName = "squat-challenge";

	/// <summary>
	/// Backing list for FilePaths, loaded on first use from the "CLOUD_POST_LIST" PlayerPrefs entry
	/// as a JSON array.
	/// </summary>
	protected List<string> filePaths;

	public bool ResumeIfInterrupted = true;

	public readonly RegionEndpoint CognitoIdentityRegion = RegionEndpoint.USEast1;

	private IAmazonS3 _s3Client;

	public bool IsExecuting { get; private set; }

	protected List<string> FilePaths
	{
		get
		{
			if (filePaths == null)
			{
				// This loads only once, and an absent entry gives an empty list through the "[]"
				// default. Later changes are written back by AddFilePath and RemoveCachedFilePath.
				filePaths = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(PlayerPrefs.GetString("CLOUD_POST_LIST", "[]"));
			}
			return filePaths;
		}
	}
	
	/// <summary>
	/// Returns the oldest queued path without removing it, so a path that did not upload is tried
	/// first again. With an empty queue it clears the cached metadata and returns an empty string.
	/// </summary>
	public string GetNext()
	{
		if (FilePaths.Count > 0)
		{
			return FilePaths[0];
		}

		Singleton<S3MetadataController>.Instance.ClearCachedMetadata();

		return string.Empty;
	}

	public void AddFilePath(string path)
	{
		FilePaths.Add(path);
		Singleton<S3MetadataController>.Instance.AddMetadatas(path);
		// The whole queue is serialized again after each change so it survives a restart.
		PlayerPrefs.SetString("CLOUD_POST_LIST", Newtonsoft.Json.JsonConvert.SerializeObject(FilePaths));
	}

	public void RemoveCachedFilePath(string path)
	{
		FilePaths.Remove(path);
		Singleton<S3MetadataController>.Instance.RemoveMetadatas(path);
		PlayerPrefs.SetString("CLOUD_POST_LIST", Newtonsoft.Json.JsonConvert.SerializeObject(FilePaths));
	}

	public void ResumePost()
	{
		string path = GetNext();

		if (!string.IsNullOrEmpty(path))
		{
			Debug.Log("Resume Post");
			PostObject(path);
		}
	}

	/// <summary>
	/// With ResumeIfInterrupted off, the path is never queued, so a skipped or failed upload is not
	/// retried later. With it on, the path is queued before the upload starts.
	/// </summary>
	public void PostFile(string fileName)
	{
		if (ResumeIfInterrupted)
		{
			AddFilePath(fileName);
			PostObject(fileName);
		}
		else
		{
			PostObject(fileName);
		}
	}

	private IAmazonS3 Client
	{
		get
		{
			if (_s3Client == null)
			{
				_s3Client = new AmazonS3Client(AccessId, AccessSecret, CognitoIdentityRegion);
			}
			return _s3Client;
		}
	}

	void Start()
	{
		// Attaches the AWS SDK's Unity initializer to this object before any request is made.
		UnityInitializer.AttachToGameObject(gameObject);

		// Resuming at start posts whatever path is left at the head of the saved queue.
		if (ResumeIfInterrupted)
		{
			ResumePost();
		}
	}

	public void GetBucketList()
	{
		Debug.Log("Fetching all the Buckets");
		Client.ListBucketsAsync(new ListBucketsRequest(), (responseObject) =>
		{
			if (responseObject.Exception == null)
			{
				responseObject.Response.Buckets.ForEach((s3b) => {
					Debug.Log(string.Format("bucket = {0}, created date = {1} \n", s3b.BucketName, s3b.CreationDate));
				});
			}
			else
			{
				Debug.Log("Fail to fetch buckets");
			}
		});
	}

	void GetObject(string fileName)
	{
		Debug.Log(string.Format("fetching {0} from bucket {1}", fileName, BucketName));
		Client.GetObjectAsync(BucketName, fileName, (responseObj) =>
		{
			string data = null;
			var response = responseObj.Response;
			if (response.ResponseStream != null)
			{
				using (StreamReader reader = new StreamReader(response.ResponseStream))
				{
					data = reader.ReadToEnd();
				}
			};
		});
	}

	public void PostObject(string filePath)
	{
		// Any other connection only logs, and a queued path waits for a later ResumePost or
		// PostFile.
		if(Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
		{
			// Only one upload runs at a time; a call made while busy returns at once, and the path
			// is reached later only if it was queued.
			if (IsExecuting)
				return;

			IsExecuting = true;

			Debug.Log("Retrieving the file " + filePath);

			FileStream fileToUpload;
			try
			{
				fileToUpload = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
			}
			catch (System.Exception ex)
			{
				Debug.Log("Fail to find file: " + ex.Message);
				// Resetting the flag lets later posts run. The path stays queued, so the same file
				// is tried again on the next resume.
				IsExecuting = false;
				return;
			}

			Debug.Log("Creating request object");

			// The key is the renamed file name and the object is publicly readable. The callback
			// later looks for a FilePath entry in the metadata attached here.
			var request = new PostObjectRequest()
			{
				Bucket = BucketName,
				Key = Path.GetFileName(RenameVideoFile(filePath)),
				InputStream = fileToUpload,
				CannedACL = S3CannedACL.PublicRead,
				Metadata = Singleton<S3MetadataController>.Instance.GetMetaDataPairs(filePath)
			};

			Debug.Log("Making HTTP post call");

			Client.PostObjectAsync(request, OnPostCallback);
		}
		else
		{
			Debug.Log("Post until wifi, current status - " + Application.internetReachability.ToString());
		}
	}

	public void OnPostCallback(AmazonServiceResult<PostObjectRequest, PostObjectResponse> responseObj)
	{
		// This is cleared first so the ResumePost further down this callback is not refused as
		// busy.
		IsExecuting = false;

		if (responseObj.Exception == null)
		{
			Debug.Log(string.Format("object {0} posted to bucket {1}", responseObj.Request.Key, responseObj.Request.Bucket));

			string path;
			// Without a FilePath metadata entry, nothing is deleted and the queue does not
			// advance.
			if (responseObj.Request.Metadata.TryGetValue("FilePath", out path))
			{
				Debug.Log("Remove file: " + path);
				try
				{
					File.Delete(path);
					Singleton<S3MetadataController>.Instance.RemoveMetadatas(path);
				}
				catch(System.Exception ex)
				{
					Debug.Log("Fail to delete file: " + ex.Message);
				}

				// The queue entry is removed even if deleting the file threw, and then the new
				// head is posted.
				if (ResumeIfInterrupted)
				{
					RemoveCachedFilePath(path);
					ResumePost();
				}
			}
		}
		else
		{
			// On failure the path stays at the queue head until something calls ResumePost or
			// PostFile again.
			Debug.Log("Exception while posting the result object");
			Debug.Log(string.Format("receieved error {0}", responseObj.Response == null ? responseObj.Exception.Message : responseObj.Response.HttpStatusCode.ToString()));
		}
	}

	public void GetObjects()
	{
		Debug.Log("Fetching all the Objects from squat-challenge");
		var request = new ListObjectsRequest()
		{ 
			BucketName = BucketName
		};

		Client.ListObjectsAsync(request, (responseObject) =>
		{
			if (responseObject.Exception == null)
			{
				Debug.Log("Got Response. Printing now");
				responseObject.Response.S3Objects.ForEach((o) =>
				{
					Debug.Log(o.Key);
				});
			}
			else
			{
				Debug.Log("Got Exception");
			}
		});

	}

	/// <summary>
	/// Sends a batch delete holding a single key and logs each key the response reports as deleted.
	/// </summary>
	public void DeleteObject(string fileName)
	{
		Debug.Log(string.Format("deleting {0} from bucket {1}", fileName, BucketName));

		List<KeyVersion> keys = new List<KeyVersion>();
		keys.Add(new KeyVersion()
		{
			Key = fileName
		});

		DeleteObjectsRequest request = new DeleteObjectsRequest()
		{
			BucketName = BucketName,
			Objects = keys
		};
		Client.DeleteObjectsAsync(request, (responseObj) =>
		{
			if (responseObj.Exception == null)
			{
				Debug.Log("deleted objects: ");
				responseObj.Response.DeletedObjects.ForEach((dObj) =>
				{
					Debug.Log(dObj.Key);
				});
			}
			else
			{
				Debug.Log("fail to delete object");
			}
		});
	}

	/// <summary>
	/// With LocalTime metadata T, clip.mp4 is named T.mp4; without it, the name is the current UTC
	/// time as yyyy_MM_dd_HH_mm_ss plus the extension.
	/// </summary>
	string RenameVideoFile(string oldPath)
	{
		string result;
		if (Singleton<S3MetadataController>.Instance.GetMetaDataPairs(oldPath).TryGetValue("LocalTime", out result))
		{
			result = result + Path.GetExtension(oldPath);
		}
		else
		{
			result = DateTime.UtcNow.ToString("yyyy_MM_dd_HH_mm_ss") + Path.GetExtension(oldPath);
		}

		return result;
	}
}
