using System;

#if __UNIFIEDPLATFORM__ || WIN80 || __WIN81__
using Windows.Foundation;
#else
#endif

public class ProgressCompletedEventArgs : EventArgs
{
    public byte[] Result { get; set; }
    public bool Cancelled { get; set; }
    public Exception Error { get; set; }
    public object UserState { get; set; }
}
