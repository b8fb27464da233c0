/*
 * Groups a title and a download URL into one value.
 */
namespace HipaaCustomControls
{
    struct DownloadThreadParams
    {
        public string _title;
        public string _downloadUrl;
    }
}
