/// <summary>
/// Eight building kinds, with None as the last value.
/// </summary>
public enum BuildingType {  BlackSmith, HQ, Market, Atelier, ShipYard, Tavern, WareHouse, GemMine, None }
