/*
 * Stand-in for Aliyun.Acs.Core.Profile of aliyun-net-sdk-core: the region and access key that a
 * client is made with.
 */
namespace Aliyun.Acs.Core.Profile
{
    public interface IClientProfile
    {
    }

    public class DefaultProfile : IClientProfile
    {
        public string RegionId { get; private set; }
        public string AccessKeyId { get; private set; }
        public string AccessKeySecret { get; private set; }

        public static DefaultProfile GetProfile(string regionId, string accessKeyId, string secret)
        {
            return new DefaultProfile { RegionId = regionId, AccessKeyId = accessKeyId, AccessKeySecret = secret };
        }
    }
}
