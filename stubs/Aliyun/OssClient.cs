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
    }

    public class OssClient
    {
        private static readonly HttpClient http = new HttpClient();
        private readonly string endpoint;

        /// <summary>
        /// The access key id and secret are ignored here, so requests go unsigned, unlike
        /// OssClient, which signs each request with them.
        /// </summary>
        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
            this.endpoint = (endpoint.Contains("://") ? endpoint : "http://" + endpoint).TrimEnd('/');
        }

        public PutObjectResult PutObject(string bucketName, string key, string fileToUpload)
        {
            using (var content = new StreamContent(File.OpenRead(fileToUpload)))
            {
                Send(HttpMethod.Put, bucketName, key, content);
                return new PutObjectResult();
            }
        }

        public void DeleteObject(string bucketName, string key)
        {
            Send(HttpMethod.Delete, bucketName, key, null);
        }

        private void Send(HttpMethod method, string bucketName, string key, HttpContent content)
        {
            var request = new HttpRequestMessage(method, endpoint + "/" + bucketName + "/" + Uri.EscapeDataString(key).Replace("%2F", "/"));
            request.Content = content;
            http.SendAsync(request).Result.EnsureSuccessStatusCode();
        }
    }
}
