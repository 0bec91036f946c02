// Part of the engine's stand-in (UnityEngine.Purchasing, Unity IAP): the scripts only import the
// namespace, so it holds just the product kinds.
namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
}
