/*
 * Event data for a download progress update, carrying a percentage and a byte buffer.
 */
using System;


public class DownloadProgressChangedEventArgs : EventArgs
{
    public double Percentage { get; set; }
    public byte[] DataArray { get; set; }
}
