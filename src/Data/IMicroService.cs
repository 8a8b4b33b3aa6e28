/*
 * Contract for the two remote service calls that MicroService makes; every InsertPurchase argument
 * is optional, defaulting to empty strings and a false status.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace WeltaRa.Zeta.Data
{
    public interface IMicroService
    {
        Task<string> MergeFile(List<string> lsFiles);

        Task<string> InsertPurchase(string platform = "", string deviceId = "", string model = "", string version = "", string appName = "", string appVersion = "", string item = "", bool status = false);
    }
}
