/*
 * Stand-in for Aliyun.Acs.Core.Profile of aliyun-net-sdk-core: the profile a client is made with.
 * The stand-in client sends nothing out, so it keeps no region or access key.
 */
namespace Aliyun.Acs.Core.Profile
{
    public interface IClientProfile
    {
    }

    public class DefaultProfile : IClientProfile
    {
        public static DefaultProfile GetProfile(string regionId, string accessKeyId, string secret)
        {
            return new DefaultProfile();
        }
    }
}
