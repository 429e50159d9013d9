/*
 * Settings contract: register a test device ID and set a URL prefix.
 */
namespace AudienceNetwork
{
    interface IAdSettingsBridge
    {
        void addTestDevice(string deviceID);
        void setUrlPrefix(string urlPrefix);
    }
}
