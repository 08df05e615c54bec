/*
 * The terminal kinds that purchases and responses can name.
 */
namespace PosManager
{
	public enum PosType
	{
		BankMellat,
		BankMelli,
		BankSaman,
		BankParsian,
		BankPasargad,
		BankAyandeh,
		BankSaderat,
		BankKeshavarzi,
		BankEghtesadNovin,
		BankSepah,
		BankShahr,
		IranKish,
		SepehrPos
	}
}
