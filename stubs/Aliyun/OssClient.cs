/*
 * Stand-in for Aliyun.OSS.OssClient of Aliyun.OSS.SDK.NetCore: puts and deletes objects by HTTP at
 * the endpoint it is given, as PUT and DELETE of /bucket/key (stubs/WeChatStandIn answers them).
 */
using System;
using System.IO;
using System.Net.Http;

namespace Aliyun.OSS
{
    public class PutObjectResult
    {
        public string ETag { get; set; }
    }

    public class OssClient
    {
        private static readonly HttpClient http = new HttpClient();
        private readonly string endpoint;
        private readonly string accessKeyId;

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
            this.endpoint = (endpoint.Contains("://") ? endpoint : "http://" + endpoint).TrimEnd('/');
            this.accessKeyId = accessKeyId;
        }

        public PutObjectResult PutObject(string bucketName, string key, string fileToUpload)
        {
            using (var content = new StreamContent(File.OpenRead(fileToUpload)))
            {
                var response = Send(HttpMethod.Put, bucketName, key, content);
                return new PutObjectResult { ETag = response.Headers.ETag?.Tag };
            }
        }

        public void DeleteObject(string bucketName, string key)
        {
            Send(HttpMethod.Delete, bucketName, key, null);
        }

        private HttpResponseMessage Send(HttpMethod method, string bucketName, string key, HttpContent content)
        {
            var request = new HttpRequestMessage(method, endpoint + "/" + bucketName + "/" + Uri.EscapeDataString(key).Replace("%2F", "/"));
            request.Headers.TryAddWithoutValidation("Authorization", "OSS " + accessKeyId);
            request.Content = content;
            var response = http.SendAsync(request).Result;
            response.EnsureSuccessStatusCode();
            return response;
        }
    }
}
