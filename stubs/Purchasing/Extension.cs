// Stand-in for Unity IAP's UnityEngine.Purchasing.Extension: the module bases of StandardPurchasingModule.
namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }

    public abstract class AbstractPurchasingModule : IPurchasingModule
    {
    }
}
