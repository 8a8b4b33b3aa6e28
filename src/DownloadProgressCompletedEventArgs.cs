/*
 * Event data carrying the downloaded bytes once a download finishes.
 */
using System;


public class DownloadProgressCompletedEventArgs : EventArgs
{
    public byte[] DataArray { get; set; }
}
