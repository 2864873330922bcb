/*
 * Product contract with a settable ID and Initialize, alongside the Platform and SpenderType
 * enums.
 */
namespace WelbeVel.IAP
{
    public interface IProduct
    {
        string ID { get; set; }
        void Initialize(); 
    }

    public enum Platform { Android, Iphone, WindowsPhone }
    public enum SpenderType { Low, Mid, High }
}
