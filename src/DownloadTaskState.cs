// Where a DownloadTask is: queued, being fetched, or finished (with or without an error).
public enum DownloadTaskState
{
	None,
	Downloading,
	Done
}
