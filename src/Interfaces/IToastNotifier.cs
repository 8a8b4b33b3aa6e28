/*
 * Platform toast display that ToToast resolves through DependencyService; Notify reports its
 * outcome as a Task<bool>.
 */
using System;
using System.Threading.Tasks;

namespace WeltaRa.Zeta.Interfaces
{
    public interface IToastNotifier
    {
        Task<bool> Notify(ToastNotificationType type, string title, string description, TimeSpan duration, object context = null);
    }
}
