/*
 * Shares static, reassignable strings: two URL prefixes ending in a slash, a salt value and a
 * colon-joined pair.
 */
namespace StringHelper
{
    public static class StringHelperClass
    {
        public static string API_V1 = "https://newapi.example/api/v1/";
        public static string API_DOWN = "https://downloads.example/";
        public static string cSaltHash = "SALT_PLACEHOLDER";
        public static string DownloadAccounPair = "DOWNLOAD_USER_PLACEHOLDER:DOWNLOAD_PASSWORD_PLACEHOLDER";
    }
}
