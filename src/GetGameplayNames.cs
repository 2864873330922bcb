/*
 * Turns game identifiers into display text: GetLocationName maps a LocationID to a fixed label,
 * and GetRandomShipName picks a faction's ShipNamesList subclass and asks it for a random
 * three-part name. Each subclass only fills three word arrays in SetNames. The shared GenerateName
 * in the abstract base refills those arrays, draws one entry from each with UnityEngine.Random and
 * joins them. A new list object is created on every call, so no name state is kept between calls.
 */
using UnityEngine;
using System;

public class GetGameplayNames
{
	public static string GetLocationName( LocationID locationID )
	{
		// Stays empty for any LocationID without a case below, so callers get string.Empty rather
		// than an error.
		string locationName = string.Empty;

		// Each label is written out per case, not derived from the enum name, so some differ from
		// their identifier; for example Settlement_TiwiIslands shows as Darwin. Settlements use
		// title case and Island_ regions are all capitals.
		switch( locationID )
		{
			case LocationID.Hub:
			locationName = "Home Base";
			break;
			case LocationID.Settlement_Agats:
			locationName = "Agats";
			break;
			case LocationID.Settlement_Ambon:
			locationName = "Ambon";
			break;
			case LocationID.Settlement_Atlas:
			locationName = "Zamboanga";
			break;
			case LocationID.Settlement_Babazar:
			locationName = "Davao";
			break;
			case LocationID.Settlement_Java:
			locationName = "Java";
			break;
			case LocationID.Settlement_LabuanBay:
			locationName = "Labuan Bay";
			break;
			case LocationID.Settlement_Makassar:
			locationName = "Makassar";
			break;
			case LocationID.Settlement_Manado:
			locationName = "Manado";
			break;
			case LocationID.Settlement_Manokwari:
			locationName = "Manokwari";
			break;
			case LocationID.Settlement_Maumere:
			locationName = "Maumere";
			break;
			case LocationID.Settlement_PuluaBuru:
			locationName = "Pulua Buru";
			break;
			case LocationID.Settlement_Tarakan:
			locationName = "Tarakan";
			break;
			case  LocationID.Settlement_Ternate:
			locationName = "Ternate";
			break;
			case LocationID.Settlement_TiwiIslands:
			locationName = "Darwin";
			break;
			case  LocationID.Settlement_Sebamban:
			locationName = "Sebamban";
			break;
			case LocationID.Settlement_Sorong:
			locationName = "Sorong";
			break;
			case LocationID.Settlement_Sulawesi:
			locationName = "Sulawesi";
			break;
			case LocationID.Island_Indonesia:
			locationName = "INDONESIA";
			break;
			case LocationID.Island_Papua:
			locationName = "PAPUA";
			break;
			case LocationID.Island_Philippines:
			locationName = "PHILIPPINES";
			break;
			case LocationID.Island_Australia:
			locationName = "WEST-AUSTRALIA";
			break;
			case LocationID.Island_Kalimantan:
			locationName = "KALIMANTAN";
			break;
			case LocationID.Island_Queensland:
			locationName = "QUEENSLAND";
			break;
		}
		return locationName;
	}


	public static string GetRandomShipName( FactionType Faction = FactionType.None )
	{
		string ShipName = string.Empty;

		// FactionType.None and any faction without its own case both return the literal text "No
		// Faction!", so a faction added to the enum gets that label until it has a case here.
		switch( Faction )
		{
			case FactionType.None:
			ShipName = "No Faction!";
			break;
			case FactionType.Pirate:
			ShipName = new PirateShipNamesList().GenerateName();
			break;
			case FactionType.Spanish:
			ShipName = new SpanishShipNamesList().GenerateName();
			break;
			case FactionType.Portuguese:
			ShipName = new PortugueseShipNamesList().GenerateName();
			break;
			case FactionType.Dutch:
			ShipName = new DutchShipNamesList().GenerateName();
			break;
			case FactionType.British:
			ShipName = new BritishShipNamesList().GenerateName();
			break;
			case FactionType.French:
			ShipName = new FrenchShipNamesList().GenerateName();
			break;
            default:
            ShipName = "No Faction!";
            break;
		}

		return ShipName;
	}

	/// <summary>
	/// Base for the faction name pools: subclasses supply three arrays, and every name is one
	/// primary, one secondary and one tertiary entry joined with no separator.
	/// </summary>
	public abstract class ShipNamesList
	{
		protected string[] NamePrimary;
		protected string[] NameSecondary;
		protected string[] NameTertiary;
		/// <summary>
		/// Must assign all three arrays, because GenerateName calls it just before reading them.
		/// </summary>
		protected abstract void SetNames();

		public string GenerateName()
		{
			// Filling the arrays here rather than in a constructor means they are always set
			// before GetName indexes them, at the cost of new arrays on every call.
			SetNames();
			string name1, name2, name3;
			GetName( out name1, out name2, out name3 );
			return name1 + name2 + name3;
		}
		void GetName(out string primaryName, out string secondaryName, out string tertiaryName)
		{
			// The int overload of Random.Range excludes its upper bound, so each index falls in
			// 0..Length-1.
			primaryName 	= NamePrimary[ UnityEngine.Random.Range( 0, NamePrimary.Length ) ];
			secondaryName 	= NameSecondary[ UnityEngine.Random.Range( 0, NameSecondary.Length ) ];
			tertiaryName 	= NameTertiary[ UnityEngine.Random.Range( 0, NameTertiary.Length ) ];
		}
	}
	public class PirateShipNamesList : ShipNamesList
	{
		protected override void SetNames()
		{
			// Primary and secondary entries end in a space and tertiary ones do not, which is how
			// plain concatenation comes out spaced: "The " + "Salty " + "Doom" gives "The Salty
			// Doom". The string.Empty secondary drops the adjective, as in "The Wolf". That gives
			// 1 x 8 x 10 = 80 combinations.
			NamePrimary 	= new string[] { "The " };
			NameSecondary 	= new string[] { "Golden ", "Ghostly ", "Howling ", "Salty ", "Dirty ", "Wandering ", "Thirsty ", string.Empty };
			NameTertiary 	= new string[] { "Dragon", "Galleon", "Plague", "Sea-Dog", "Demon", "Hangman", "Doom", "Wolf", "Skull", "Chaos" };
		}
	}
	public class SpanishShipNamesList : ShipNamesList
	{
		protected override void SetNames()
		{
			NamePrimary 	= new string[] { "Santa ", "La ", "Dama ", "Señora ", "Nuestra " };
			NameSecondary 	= new string[] { "Sofia ", "Maria ", "Valeria ", "Esmeralda ", "Isabella ", "Camila ", "Regina ", "Ana ", "Diana " };
			NameTertiary 	= new string[] { "de la Rosa", "del Mar", "Belladonna", "Gloriosa", "Ardiente", "de los Cielos", "Ilustrado", "de Andalusia", "la Hermosa" };
		}
	}
	public class BritishShipNamesList : ShipNamesList
	{
		protected override void SetNames()
		{
			// Repeating "HMS " weights the draw: it is 3 of 6 entries, so half of British names
			// start with it.
			NamePrimary 	= new string[] { "HMS ", "HMS ", "HMS ", "Lord ", "Saint ", "King " };
			NameSecondary 	= new string[] { "Edward ", "Andrew ", "James ", "Henry ", "Charles ", "Edgar ", "Rupert ", "John ", "William ", "George ", "Joseph " };
			NameTertiary 	= new string[] { "I", "II", "III", "the Great", "the Merciless", "of Portsmouth", "the Victorious", "of Glasgow", "of Dundee", "of Newcastle" };
		}
	}
	public class FrenchShipNamesList : ShipNamesList
	{
		protected override void SetNames()
		{
			NamePrimary 	= new string[] { "Le " };
			NameSecondary 	= new string[] { "Maxime ", "Antoine ", "Mathis ", "Clément ", "Valentin ", "Victor ", "Gaspard ", "Léo ", "Louís " };
			NameTertiary 	= new string[] { "Glorieux", "Vigoureux", "Vaillant", "Imparable", "Royal", "de Toulon", "de Bordeaux", "de Marseille" };
		}
	}
	public class PortugueseShipNamesList : ShipNamesList
	{
		protected override void SetNames()
		{
			NamePrimary 	= new string[] { "Senhora ", "Senhorita ", "Princesa ", "Rainha ", "La " };
			NameSecondary 	= new string[] { "Adriana ", "Calista ", "Catarina ", "Daniela ", "Emilia ", "Amanda ", "Anabela ", "Lúcia ", "Paulina ", "Sonia " };
			NameTertiary 	= new string[] { "o Radiante", "o Espantosa", "Silenciosa", "o Ascendeu", "Real", "de Lisboa", "o Explorador" };
		}
	}
	public class DutchShipNamesList : ShipNamesList
	{
		protected override void SetNames()
		{
			NamePrimary 	= new string[] { "Baron ", "Koning ", "Hertog " };
			NameSecondary 	= new string[] { "Willem ", "Hans ", "Reuben ", "Hendrik ", "Rutger ", "Dedrick ", "Michiel " };
			NameTertiary 	= new string[] { "van Dyke", "de Grote", "de Stralende", "de Jager", "de Ongeslagen", "de Moedige", "van Nassau", "de Ruyter", "van Aldenburg" };
		}
	}
}
