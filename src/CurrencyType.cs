/// <summary>
/// Three currency kinds: hard, soft and IAP.
/// </summary>
public enum CurrencyType { HardCurrency, SoftCurrency, IAPCurrency}
