/*
 * Stand-in for the common-request client of aliyun-net-sdk-core (Aliyun.Acs.Core and
 * Aliyun.Acs.Core.Http). The text-message gateway cannot be reached here, so a SendSms request is
 * delivered as the gateway would to a phone: its action and parameters are checked, a number that
 * is not a mobile number is answered with status 400 and an error body, and otherwise the phone
 * and the template parameters are written to the console and the answer is status 200 with a JSON
 * body of Message, RequestId, BizId and Code.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Aliyun.Acs.Core.Exceptions;
using Aliyun.Acs.Core.Profile;
using Newtonsoft.Json;

namespace Aliyun.Acs.Core.Http
{
    public enum MethodType
    {
        POST
    }
}

namespace Aliyun.Acs.Core
{
    public class CommonRequest
    {
        public Http.MethodType Method { get; set; }
        public string Domain { get; set; }
        public string Version { get; set; }
        public string Action { get; set; }
        public Dictionary<string, string> QueryParameters { get; } = new Dictionary<string, string>();

        public void AddQueryParameters(string name, string value)
        {
            QueryParameters[name] = value;
        }
    }

    public class CommonResponse
    {
        public string Data { get; set; }
        public int HttpStatus { get; set; }
    }

    public class DefaultAcsClient
    {
        private static readonly Regex MobileNumber = new Regex(@"^(\+?86)?1[3-9]\d{9}$");

        public DefaultAcsClient(IClientProfile profile)
        {
        }

        public CommonResponse GetCommonResponse(CommonRequest request)
        {
            if (string.IsNullOrEmpty(request.Domain) || string.IsNullOrEmpty(request.Version))
            {
                throw new ClientException("SDK.InvalidRequest", "Domain and Version must be set.");
            }
            if (request.Action != "SendSms")
            {
                throw new ServerException("InvalidAction.NotFound", "Specified api is not found: " + request.Action);
            }
            foreach (var name in new[] { "PhoneNumbers", "SignName", "TemplateCode", "TemplateParam" })
            {
                if (!request.QueryParameters.TryGetValue(name, out var value) || string.IsNullOrEmpty(value))
                {
                    throw new ServerException("MissingParameter", name + " is mandatory for this action.");
                }
            }
            var requestId = Guid.NewGuid().ToString().ToUpperInvariant();
            var phones = request.QueryParameters["PhoneNumbers"].Split(',');
            foreach (var phone in phones)
            {
                if (!MobileNumber.IsMatch(phone.Trim()))
                {
                    return Answer(400, "The specified mobile number is not valid.", requestId, null, "isv.MOBILE_NUMBER_ILLEGAL");
                }
            }
            Console.WriteLine("SMS to {0} ({1}, {2}): {3}", string.Join(",", phones), request.QueryParameters["SignName"],
                request.QueryParameters["TemplateCode"], request.QueryParameters["TemplateParam"]);
            return Answer(200, "OK", requestId, DateTime.UtcNow.Ticks + "^0", "OK");
        }

        private static CommonResponse Answer(int status, string message, string requestId, string bizId, string code)
        {
            var body = new Dictionary<string, string> { { "Message", message }, { "RequestId", requestId }, { "Code", code } };
            if (bizId != null)
            {
                body.Add("BizId", bizId);
            }
            return new CommonResponse { HttpStatus = status, Data = JsonConvert.SerializeObject(body) };
        }
    }
}
