/// <summary>
/// Four card menu states, from NoCard through TwoCards to Combine.
/// </summary>
public enum CardMenuState { NoCard, OneCard,TwoCards,Combine}
