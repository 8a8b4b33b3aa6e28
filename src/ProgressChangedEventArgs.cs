/*
 * Event data for transfer progress: bytes received and sent, their expected totals, a percentage
 * and a caller-supplied state object.
 */
using System;


public class ProgressChangedEventArgs : EventArgs
{
    public long BytesReceived { get; set; }
    public long BytesSent { get; set; }
    public long TotalBytesToReceive { get; set; }
    public long TotalBytesToSend { get; set; }
    public int ProgressPercentage { get; set; }
    public object UserState { get; set; }

    /// <summary>
    /// Lets callers set the properties with an object initializer instead.
    /// </summary>
    public ProgressChangedEventArgs() { }
    /// <summary>
    /// Copies each argument into its matching property, in parameter order, with no validation of
    /// ranges or totals.
    /// </summary>
    public ProgressChangedEventArgs(long bytesReceived, long bytesSent, long totalBytesToReceived, long totalBytesToSend, int progressPercentage, object userState)
    {
        BytesReceived = bytesReceived;
        BytesSent = bytesSent;
        TotalBytesToReceive = totalBytesToReceived;
        TotalBytesToSend = totalBytesToSend;
        ProgressPercentage = progressPercentage;
        UserState = userState;
    }
}
