/*
 * Stand-in for Aliyun.Acs.Core.Exceptions of aliyun-net-sdk-core: ClientException for a request
 * the client refuses to send, ServerException for one the service refuses.
 */
using System;

namespace Aliyun.Acs.Core.Exceptions
{
    public class ClientException : Exception
    {
        public ClientException(string errorCode, string errorMessage) : base(errorCode + " : " + errorMessage)
        {
        }
    }

    public class ServerException : ClientException
    {
        public ServerException(string errorCode, string errorMessage) : base(errorCode, errorMessage)
        {
        }
    }
}
