using System;
using System.Resources;

using System.Reflection;
using System.Collections.Generic;
using System.Text;

using SelreVel.Logging;
using SelreVel.Core.API.Main;

namespace SelreVel.Core.API.Currencies
{
	/// <summary>Represents a decimal currency in the realm analytics.</summary>
	public sealed class Currency : IComparable
	{
		/// <summary>
		/// Declared before the registry and the currency fields. Static initializers run in textual
		/// order, and the factory needs both the log and the dictionary to exist when the first
		/// currency field is created.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Registry of every currency created by the factory, keyed by ID. It must stay above the
		/// currency fields: moving it below them would leave it null while those fields are being
		/// built.
		/// </summary>
		private static IDictionary<CurrencyID, Currency> allCurrencies = new Dictionary<CurrencyID, Currency>();

		#region CurrencyID
		/// <summary>Identifies a Currency.</summary>
		public enum CurrencyID
		{
			/// <summary>The American Dollar.</summary>
			DOLLAR,
			/// <summary>The Yen.</summary>
			YEN,
			/// <summary>The German Deutsche Mark.</summary>
			DMARK,
			/// <summary>The Swiss Franc.</summary>
			SFRANC,
			/// <summary>The British Pound.</summary>
			BPOUND,
			/// <summary>The French Franc.</summary>
			FFRANC,
			/// <summary>The Canadian Dollar.</summary>
			CDOLLAR,
			/// <summary>The Australian Dollar.</summary>
			ADOLLAR,
			/// <summary>The ECU Currency.</summary>
			ECU,
			/// <summary>The Austrian Schilling Currency.</summary>
			ASCHILLING,
			/// <summary>The Brazilian Real Currency.</summary>
			BREAL,
			/// <summary>The Belgian Franc Currency.</summary>
			BFRANC,
			/// <summary>The Dutch Guilder Currency.</summary>
			DGUILDER,
			/// <summary>The Danish Krone Currency.</summary>
			DKRONE,
			/// <summary>The Finnish Markka Currency.</summary>
			FMARKKA,
			/// <summary>The Greek Drachma Currency.</summary>
			GRDRACHMA,
			/// <summary>The Hong Kong Dollar Currency.</summary>
			HKDOLLAR,
			/// <summary>The Irish Punt Currency.</summary>
			IPUNT,
			/// <summary>The Israel Shekel Currency.</summary>
			ISRAEL,
			/// <summary>The Italian Lira Currency.</summary>
			LIRA,
			/// <summary>The Mexican Peso Currency.</summary>
			MEXPESO,
			/// <summary>The Norwegian Krone Currency.</summary>
			NKRONE,
			/// <summary>The New Zealand Dollar Currency.</summary>
			NZDOLLAR,
			/// <summary>The Portugese Escudo Currency.</summary>
			PORTESC,
			/// <summary>The Russian Ruble Currency.</summary>
			RRUBLE,
			/// <summary>The Singapore Dollar Currency.</summary>
			SINGAPORE,
			/// <summary>The Swidish Krone Currency.</summary>
			SKRONE,
			/// <summary>The Spanish Peseta Currency.</summary>
			PESETA,
			/// <summary>The Thai Baht Currency.</summary>
			THAI_BAHT,
			/// <summary>The Icelandic Krona Currency.</summary>
			ICEKRONA,
			/// <summary>The Malaysian Ringgit Currency.</summary>
			RINGGIT,
			/// <summary>The Maltese Lira Currency.</summary>
			MALTLIRA,
			/// <summary>The South African Rand Currency.</summary>
			SARAND,
			/// <summary>The Turkish Lira Currency.</summary>
			TURKLIRA,
			/// <summary>The Chinese Yuan Currency.</summary>
			CYUAN,
			/// <summary>The Korean Won Currency.</summary>
			KWON,
			/// <summary>The Algerian Dinar Currency.</summary>
			ADINAR,
			/// <summary>The Argentine Peso Currency.</summary>
			APESO,
			/// <summary>The Bahamian Dollar Currency.</summary>
			BARDOLLAR,
			/// <summary>The Bahraini Dinar Currency.</summary>
			BDINAR,
			/// <summary>The Burmese Kyat Currency.</summary>
			KYAT,
			/// <summary>The Bermudian Dollar Currency.</summary>
			BERDOLLAR,
			/// <summary>The Bhutanese Dollar Currency.</summary>
			BAHDOLLAR,
			/// <summary>The Bangladeshi Taka Currenc.</summary>
			TAKA,
			/// <summary>The Botswana Pula Currency.</summary>
			PULA,
			/// <summary>The Belizean Dollar Currency.</summary>
			BELDOLLAR,
			/// <summary>The Central African Franc Currency.</summary>
			CAFRANC,
			/// <summary>The Egyptian Pound Currency.</summary>
			CPOUND,
			/// <summary>The Colombian Peso Currency.</summary>
			COPESO,
			/// <summary>The Chilean Peso Currency.</summary>
			CHPESO,
			/// <summary>The Czech Korona Currency.</summary>
			KORONA,
			/// <summary>The Ethiopian Birr Currency.</summary>
			BIRR,
			/// <summary>The Estonian Kroon Currency.</summary>
			KROON,
			/// <summary>The Egyptian Pound Currency.</summary>
			EPOUND,
			/// <summary>The Ecuadorean Sucre Currency.</summary>
			SUCRE,
			/// <summary>The Central African Franc Currency.</summary>
			FAFRANC,
			/// <summary>The Fijian Dollar Currency.</summary>
			FDOLLAR,
			/// <summary>The French Chilean Peso Currency.</summary>
			FPFRANC,
			/// <summary>The Guyanese Dollar Currency.</summary>
			GDOLLAR,
			/// <summary>The Hungarian Forint Currency.</summary>
			FORINT,
			/// <summary>The Indonesian Rupiah Currency.</summary>
			RUPIAH,
			/// <summary>The Israel Sole Currency.</summary>
			IRUPEE,
			/// <summary>The Jordanian Dinar Currency.</summary>
			JDINAR,
			/// <summary>The Jamaican Dollar Currency.</summary>
			JDOLLAR,
			/// <summary>The Kuwaiti Dinar Currency.</summary>
			KDINAR,
			/// <summary>The Kenyan Shilling Currency.</summary>
			KSHILLING,
			/// <summary>the Canadian Dollar Currency.</summary>
			CIDOLLAR,
			/// <summary>The Sierra Leonean Leone Currency.</summary>
			LEONE,
			/// <summary>The Lebanese Pound Currency.</summary>
			LPOUND,
			/// <summary>The Moroccan Dirham Currency.</summary>
			MDIRHAM,
			/// <summary>The Malawi Franc Currency.</summary>
			MFRANC,
			/// <summary>The Matagasy Aria Currency.</summary>
			MKWACHA,
			/// <summary>The Mauritanian Rupee Currency.</summary>
			MRUPEE,
			/// <summary>The Netherlands Antilles Guilder Currency.</summary>
			AGUILDER,
			/// <summary>The Nigerian Naira Currency.</summary>
			NAIRA,
			/// <summary>The Omani Rial Currency.</summary>
			ORIAL,
			/// <summary>The Papua New Guinea Kina Currency.</summary>
			KINA,
			/// <summary>The Peruvian Nuevo Sol Currency.</summary>
			NEWSOL,
			/// <summary>The Pakastani Rupee Currency.</summary>
			PRUPEE,
			/// <summary>The Philippine Peso Currency.</summary>
			PPESO,
			/// <summary>The Polish Zloty Currency.</summary>
			ZLOTY,
			/// <summary>The Qatari Riyal Currency.</summary>
			QRIAL,
			/// <summary>The Saudi Arabian Riyal Currency.</summary>
			RIYAL,
			/// <summary>The Singaporean Dollar Currency.</summary>
			SIDOLLAR,
			/// <summary>The Sri Lankan Rupee Currency.</summary>
			SLRUPEE,
			/// <summary>The Swiss Franc Currency.</summary>
			FRAND,
			/// <summary>The Tongan Pa'anga Currency.</summary>
			TOLLAR,
			/// <summary>The Tunisian Rupee Currency.</summary>
			SRUPEE,
			/// <summary>The Swazi Lilangeni Currency.</summary>
			LILANGENI,
			/// <summary>The Trinadad and Tobago Dollar Currency.</summary>
			NTDOLLAR,
			/// <summary>The Tanzanian Shilling Currency.</summary>
			TSHILLING,
			/// <summary>The Trinadad and Tobago Dollar Currency.</summary>
			TTDOLLAR,
			/// <summary>The Tunisian Dinar Currency.</summary>
			TDINAR,
			/// <summary>The United Arab Emirates Dirham Currency.</summary>
			UDIRHAM,
			/// <summary>The Ugandan Shilling Currency.</summary>
			USHILLING,
			/// <summary>The Venezulan Bolivar Currency.</summary>
			BOLIVAR,
			/// <summary>The Vanuatu Vatu Currency.</summary>
			VATU,
			/// <summary>The East Caribbean Dollar Currency.</summary>
			ECDOLLAR,
			/// <summary>The Zimbabwean Dollar Currency.</summary>
			ZDOLLAR,
			/// <summary>The Zambian Kwacha Currency.</summary>
			ZKWACHA,
			/// <summary>The Euro Currency.</summary>
			EURO,
			/// <summary>The Albanian Lek Currency.</summary>
			LEK,
			/// <summary>The Russian Ruble Currency.</summary>
			BROUBLE,
			/// <summary>The Bulgarian Lev Currency.</summary>
			LEV,
			/// <summary>The Croatian Kuna Currency.</summary>
			KUNA,
			/// <summary>The Kazakhstani Tenge Currency.</summary>
			TENGE,
			/// <summary>The Kyrgyzstani Som Currency.</summary>
			SOM,
			/// <summary>The Latvian Lat Currency.</summary>
			LAT,
			/// <summary>The Lithuanian Litas Currency.</summary>
			LITAS,
			/// <summary>The Macedonian Denar Currency.</summary>
			DENAR,
			/// <summary>The Moldovan Leu Currency.</summary>
			MLEU,
			/// <summary>The Romanian Leu Currency.</summary>
			RLEU,
			/// <summary>The Slovak Koruna Currency.</summary>
			KORUNA,
			/// <summary>The Slovenian Tolar Currency.</summary>
			TOLAR,
			/// <summary>The Ukranian Hryvnia Currency.</summary>
			HRYVNIA,
			/// <summary>The Uzbekistani Sum Currency.</summary>
			SUM,
			/// <summary>The Yemeni Dinar Currency.</summary>
			YDINAR,
			/// <summary>The Angolan Kwanza Currency.</summary>
			ANKWANZA,
			/// <summary>The Burundi Franc Currency.</summary>
			BUFRANC,
			/// <summary>The Cuban Franc Currency.</summary>
			DFRANC,
			/// <summary>The Dalasi Currency.</summary>
			DALASI,
			/// <summary>The Ghanaian Cedi Currency.</summary>
			CEDI,
			/// <summary>The Guinea Franc Currency.</summary>
			GRFRANC,
			/// <summary>The Lesotho Loti Currency.</summary>
			LOTI,
			/// <summary>The Liberian Dollar Currency.</summary>
			LDOLLAR,
			/// <summary>The Mauritanian Ouguiya Currency.</summary>
			OUGUIYA,
			/// <summary>The Mozambique Metical Currency.</summary>
			METICAL,
			/// <summary>The Namibian Dollar Currency.</summary>
			NDOLLAR,
			/// <summary>The Somali Shilling Currency.</summary>
			SSHILLING,
			/// <summary>The Sudanese Dinar Currency.</summary>
			SDINAR,
			/// <summary>The Zairean New Zaire ('Nouveaux Zaire') Currency.</summary>
			ZAIRE,
			/// <summary>The Cambodian Riel Currency.</summary>
			RIEL,
			/// <summary>The Nepalese Rupee Currency.</summary>
			NRUPEE,
			/// <summary>The Vietnamese Dong Currency. </summary>
			DONG,
			/// <summary>The Iranian Rial Currency.  </summary>
			IRIYAL,
			/// <summary>The Iraqi Dinar Currency.  </summary>
			IDINAR,
			/// <summary>The Libyan Dinar Currency.  </summary>
			LDINAR,
			/// <summary>The Syrian Pound Currency.  </summary>
			SPOUND,
			/// <summary>Unknown currency.  </summary>
			CurrencyCount
		}
		#endregion

		#region constructor

		/// <summary>
		/// Private, so every instance comes from CurrencyFactory and is registered exactly once per
		/// ID.
		/// </summary>
		private Currency(CurrencyID id)
		{
			this.id = id;
		}
		#endregion

		#region factory

		/// <remarks>
		/// <para>This method logs an error message and discards dupicates.</para>
		/// </remarks>
		private static Currency CurrencyFactory(CurrencyID id)
		{
			// The instance is built first. If the ID is already registered, the old entry is
			// logged and replaced, so the field assigned last owns that ID in lookups.
			Currency ret = new Currency(id);

			if(allCurrencies.ContainsKey(id)) {
				allCurrencies.Remove(id);
				log.Error("Duplicate currency ID found: " + id);
			}

			// Keyed by the new instance's own id, which matches the argument.
			allCurrencies.Add(ret.id, ret);
			return ret;
		}
		#endregion

		#region class declarations
		/// <summary>The American Dollar Currency.</summary>
		public static Currency DollarCurrency       = CurrencyFactory(CurrencyID.DOLLAR);

		/// <summary>The Yen Currency.</summary>
		public static Currency YenCurrency		    = CurrencyFactory(CurrencyID.YEN);

		/// <summary>The Deutsche Mark Currency.</summary>
		public static Currency DMarkCurrency        = CurrencyFactory(CurrencyID.DMARK);

		/// <summary>The Swiss Franc Currency.</summary>
		public static Currency SFrancCurrency       = CurrencyFactory(CurrencyID.SFRANC);

		/// <summary>The Sterling Pound Currency.</summary>
		public static Currency BPoundCurrency       = CurrencyFactory(CurrencyID.BPOUND);

		/// <summary>The French Franc Currency.</summary>
		public static Currency FFrancCurrency       = CurrencyFactory(CurrencyID.FFRANC);

		/// <summary>The Canadian Dollar Currency.</summary>
		public static Currency CDollarCurrency      = CurrencyFactory(CurrencyID.CDOLLAR);

		/// <summary>The Australian Dollar Currency.</summary>
		public static Currency ADollarCurrency      = CurrencyFactory(CurrencyID.ADOLLAR);

		/// <summary>The ECU Currency.</summary>
		public static Currency ECUCurrency            = CurrencyFactory(CurrencyID.ECU);

		/// <summary>The Austrian Schilling Currency </summary>
		public static Currency ASchillingCurrency      = CurrencyFactory(CurrencyID.ASCHILLING);

		/// <summary>The Brazilian Real Currency</summary>
		public static Currency BRealCurrency        = CurrencyFactory(CurrencyID.BREAL);

		/// <summary>The Belgian Franc Currency </summary>
		public static Currency BFrancCurrency       = CurrencyFactory(CurrencyID.BFRANC);

		/// <summary>The Dutch Guilder Currency</summary>
		public static Currency DGuilderCurrency     = CurrencyFactory(CurrencyID.DGUILDER);

		/// <summary>The Danish Krone Currency </summary>
		public static Currency DKroneCurrency       = CurrencyFactory(CurrencyID.DKRONE);

		/// <summary>The Finnish Markka Currency </summary>
		public static Currency FMarkkaCurrency      = CurrencyFactory(CurrencyID.FMARKKA);

		/// <summary>The Greek Drachma Currency</summary>
		public static Currency GrDrachmaCurrency    = CurrencyFactory(CurrencyID.GRDRACHMA);

		/// <summary>The HongKong Dollar Currency </summary>
		public static Currency HKDollarCurrency     = CurrencyFactory(CurrencyID.HKDOLLAR);

		/// <summary>The Irish Punt Currency</summary>
		public static Currency IPuntCurrency        = CurrencyFactory(CurrencyID.IPUNT);

		/// <summary>The Israel Shekel Currency </summary>
		public static Currency IsrealCurrency      = CurrencyFactory(CurrencyID.ISRAEL);

		/// <summary>The Italian Lire Currency </summary>
		public static Currency LiraCurrency       = CurrencyFactory(CurrencyID.LIRA);

		/// <summary>The Mexican Peso Currency </summary>
		public static Currency MexPesoCurrency   = CurrencyFactory(CurrencyID.MEXPESO);

		/// <summary>The Norwegian Krone Currency </summary>
		public static Currency NKroneCurrency    = CurrencyFactory(CurrencyID.NKRONE);

		/// <summary>The New Zealand Dollar Currency </summary>
		public static Currency NZDollarCurrency    = CurrencyFactory(CurrencyID.NZDOLLAR);

		/// <summary>The Portugese Escudo Currency </summary>
		public static Currency PortEscCurrency    = CurrencyFactory(CurrencyID.PORTESC);

		/// <summary>The Russian Ruble Currency </summary>
		public static Currency RRubleCurrency    = CurrencyFactory(CurrencyID.RRUBLE);

		/// <summary>The Singapore Dollar Currency </summary>
		public static Currency SingaporeCurrency = CurrencyFactory(CurrencyID.SINGAPORE);

		/// <summary>The Swedish Krone Currency </summary>
		public static Currency SKroneCurrency    = CurrencyFactory(CurrencyID.SKRONE);

		/// <summary>The Spanish Pesata Currency </summary>
		public static Currency PesataCurrency    = CurrencyFactory(CurrencyID.PESETA);

		/// <summary>The Thai Baht Currency </summary>
		public static Currency Thai_BahtCurrency = CurrencyFactory(CurrencyID.THAI_BAHT);

		/// <summary>The Icelandic Krona Currency </summary>
		public static Currency IceKronaCurrency  = CurrencyFactory(CurrencyID.ICEKRONA);

		/// <summary>The Ringgit Currency </summary>
		public static Currency RinggitCurrency  = CurrencyFactory(CurrencyID.RINGGIT);

		/// <summary>The Maltese Lira Currency </summary>
		public static Currency MaltLiraCurrency  = CurrencyFactory(CurrencyID.MALTLIRA);

		/// <summary>The South African Rand Currency</summary>
		public static Currency SARandCurrency  = CurrencyFactory(CurrencyID.SARAND);

		/// <summary>The Turkish Lira Currency</summary>
		public static Currency TurkLiraCurrency  = CurrencyFactory(CurrencyID.TURKLIRA);

		/// <summary>The Chinese Yuan Currency</summary>
		public static Currency CYuanCurrency  = CurrencyFactory(CurrencyID.CYUAN);

		/// <summary>The Korean Won Currency</summary>
		public static Currency KWonCurrency  = CurrencyFactory(CurrencyID.KWON);
    
		// start of new currencies
		/// <summary>The Algerian Dinar Currency</summary>
		public static Currency ADinarCurrency = CurrencyFactory(CurrencyID.ADINAR);

		/// <summary>The Argentine Peso Currency</summary>
		public static Currency APesoCurrency = CurrencyFactory(CurrencyID.APESO);

		/// <summary>The Bahamian Dollar Currency</summary>
		public static Currency BarDollarCurrency = CurrencyFactory(CurrencyID.BARDOLLAR);

		/// <summary>The Bahraini Dinar Currency</summary>
		public static Currency BDinarCurrency = CurrencyFactory(CurrencyID.BDINAR);

		/// <summary>The Burmese Kyat Currency</summary>
		public static Currency KyatCurrency = CurrencyFactory(CurrencyID.KYAT);

		/// <summary>The Bermudian Dollar Currency</summary>
		public static Currency BerDollarCurrency = CurrencyFactory(CurrencyID.BERDOLLAR);

		/// <summary>The Bhutanese Dollar Currency</summary>
		public static Currency BahDollarCurrency = CurrencyFactory(CurrencyID.BAHDOLLAR);

		/// <summary>The Bangladeshi Taka Currenc</summary>
		public static Currency TakaCurrency = CurrencyFactory(CurrencyID.TAKA);

		/// <summary>The Botswana Pula Currency</summary>
		public static Currency PulaCurrency = CurrencyFactory(CurrencyID.PULA);

		/// <summary>The Belizean Dollar Currency</summary>
		public static Currency BelDollarCurrency = CurrencyFactory(CurrencyID.BELDOLLAR);

		/// <summary>The Central African Franc Currency</summary>
		public static Currency CAFrancCurrency = CurrencyFactory(CurrencyID.CAFRANC);

		/// <summary>The Egyptian Pound Currency</summary>
		public static Currency CPoundCurrency = CurrencyFactory(CurrencyID.CPOUND);

		/// <summary>The Colombian Peso Currency</summary>
		public static Currency CoPesoCurrency = CurrencyFactory(CurrencyID.COPESO);

		/// <summary>The Chilean Peso Currency</summary>
		public static Currency ChPesoCurrency = CurrencyFactory(CurrencyID.CHPESO);

		/// <summary>The Czech Korona Currency</summary>
		public static Currency KoronaCurrency = CurrencyFactory(CurrencyID.KORONA);

		/// <summary>The Ethiopian Birr Currency</summary>
		public static Currency BirrCurrency = CurrencyFactory(CurrencyID.BIRR);

		/// <summary>The Estonian Kroon Currency</summary>
		public static Currency KroonCurrency = CurrencyFactory(CurrencyID.KROON);

		/// <summary>The Egyptian Pound Currency</summary>
		public static Currency EPoundCurrency = CurrencyFactory(CurrencyID.EPOUND);

		/// <summary>The Ecuadorean Sucre Currency</summary>
		public static Currency SucreCurrency = CurrencyFactory(CurrencyID.SUCRE);

		/// <summary>The Central African Franc Currency</summary>
		public static Currency FaFrancCurrency = CurrencyFactory(CurrencyID.FAFRANC);

		/// <summary>The Fijian Dollar Currency</summary>
		public static Currency FDollarCurrency = CurrencyFactory(CurrencyID.FDOLLAR);

		/// <summary>The French Chilean Peso Currency</summary>
		public static Currency FPFrancCurrency = CurrencyFactory(CurrencyID.FPFRANC);

		/// <summary>The Guyanese Dollar Currency</summary>
		public static Currency GDollarCurrency = CurrencyFactory(CurrencyID.GDOLLAR);

		/// <summary>The Hungarian Forint Currency</summary>
		public static Currency ForintCurrency = CurrencyFactory(CurrencyID.FORINT);

		/// <summary>The Indonesian Rupiah Currency</summary>
		public static Currency RupiahCurrency = CurrencyFactory(CurrencyID.RUPIAH);

		/// <summary>The Israel Sole Currency</summary>
		public static Currency IRupeeCurrency = CurrencyFactory(CurrencyID.IRUPEE);

		/// <summary>The Jordanian Dinar Currency</summary>
		public static Currency JDinarCurrency = CurrencyFactory(CurrencyID.JDINAR);

		/// <summary>The Jamaican Dollar Currency</summary>
		public static Currency JDollarCurrency = CurrencyFactory(CurrencyID.JDOLLAR);

		/// <summary>The Kuwaiti Dinar Currency</summary>
		public static Currency KDinarCurrency = CurrencyFactory(CurrencyID.KDINAR);

		/// <summary>The Kenyan Shilling Currency</summary>
		public static Currency KShillingCurrency = CurrencyFactory(CurrencyID.KSHILLING);

		/// <summary>the Canadian Dollar Currency</summary>
		public static Currency CIDollarCurrency = CurrencyFactory(CurrencyID.CIDOLLAR);

		/// <summary>The Sierra Leonean Leone Currency.</summary>
		public static Currency LeoneCurrency = CurrencyFactory(CurrencyID.LEONE);

		/// <summary>The Lebanese Pound Currency</summary>
		public static Currency LPoundCurrency = CurrencyFactory(CurrencyID.LPOUND);

		/// <summary>The Moroccan Dirham Currency</summary>
		public static Currency MDirhamCurrency = CurrencyFactory(CurrencyID.MDIRHAM);

		/// <summary>The Malawi Franc Currency</summary>
		public static Currency MFrancCurrency = CurrencyFactory(CurrencyID.MFRANC);

		/// <summary>The Matagasy Aria Currency</summary>
		public static Currency MKwachaCurrency = CurrencyFactory(CurrencyID.MKWACHA);

		/// <summary>The Mauritanian Rupee Currency</summary>
		public static Currency MRupeeCurrency = CurrencyFactory(CurrencyID.MRUPEE);

		/// <summary>The Netherlands Antilles Guilder Currency.</summary>
		public static Currency AGuilderCurrency = CurrencyFactory(CurrencyID.AGUILDER);

		/// <summary>The Nigerian Naira Currency</summary>
		public static Currency NairaCurrency = CurrencyFactory(CurrencyID.NAIRA);

		/// <summary>The Omani Rial Currency</summary>
		public static Currency ORialCurrency = CurrencyFactory(CurrencyID.ORIAL);

		/// <summary>The Papua New Guinea Kina Currency</summary>
		public static Currency KinaCurrency = CurrencyFactory(CurrencyID.KINA);

		/// <summary>The Peruvian Nuevo Sol Currency</summary>
		public static Currency NewSolCurrency = CurrencyFactory(CurrencyID.NEWSOL);

		/// <summary>The Pakastani Rupee Currency.</summary>
		public static Currency PRupeeCurrency = CurrencyFactory(CurrencyID.PRUPEE);

		/// <summary>The Philippine Peso Currency</summary>
		public static Currency PPesoCurrency = CurrencyFactory(CurrencyID.PPESO);

		/// <summary>The Polish Zloty Currency</summary>
		public static Currency ZlotyCurrency = CurrencyFactory(CurrencyID.ZLOTY);

		/// <summary>The Qatari Riyal Currency</summary>
		public static Currency QRialCurrency = CurrencyFactory(CurrencyID.QRIAL);

		/// <summary>The Saudi Arabian Riyal Currency</summary>
		public static Currency RiyalCurrency = CurrencyFactory(CurrencyID.RIYAL);

		/// <summary>The Singaporean Dollar Currency</summary>
		public static Currency SIDollarCurrency = CurrencyFactory(CurrencyID.SIDOLLAR);

		/// <summary>The Sri Lankan Rupee Currency</summary>
		public static Currency SLRupeeCurrency = CurrencyFactory(CurrencyID.SLRUPEE);

		/// <summary>The Swiss Franc Currency</summary>
		public static Currency FRandCurrency = CurrencyFactory(CurrencyID.FRAND);

		/// <summary>The Tongan Pa'anga Currency</summary>
		public static Currency TollarCurrency = CurrencyFactory(CurrencyID.TOLLAR);

		/// <summary>The Tunisian Rupee Currency.</summary>
		public static Currency SRupeeCurrency = CurrencyFactory(CurrencyID.SRUPEE);

		/// <summary>The Swazi Lilangeni Currency</summary>
		public static Currency LilangeniCurrency = CurrencyFactory(CurrencyID.LILANGENI);

		/// <summary>The Trinadad and Tobago Dollar Currency</summary>
		public static Currency NTDollarCurrency = CurrencyFactory(CurrencyID.NTDOLLAR);

		/// <summary>The Tanzanian Shilling Currency.</summary>
		public static Currency TShillingCurrency = CurrencyFactory(CurrencyID.TSHILLING);

		/// <summary>The Trinadad and Tobago Dollar Currency</summary>
		public static Currency TTDollarCurrency = CurrencyFactory(CurrencyID.TTDOLLAR);

		/// <summary>The Tunisian Dinar Currency</summary>
		public static Currency TdinarCurrency = CurrencyFactory(CurrencyID.TDINAR);

		/// <summary>The United Arab Emirates Dirham Currency</summary>
		public static Currency UDIrhamCurrency = CurrencyFactory(CurrencyID.UDIRHAM);

		/// <summary>The Ugandan Shilling Currency</summary>
		public static Currency UShillingCurrency = CurrencyFactory(CurrencyID.USHILLING);

		/// <summary>The Venezulan Bolivar Currency</summary>
		public static Currency BolivarCurrency = CurrencyFactory(CurrencyID.BOLIVAR);

		/// <summary>The Vanuatu Vatu Currency</summary>
		public static Currency VatuCurrency = CurrencyFactory(CurrencyID.VATU);

		/// <summary>The East Caribbean Dollar Currency</summary>
		public static Currency ECDollarCurrency = CurrencyFactory(CurrencyID.ECDOLLAR);

		/// <summary>The Zimbabwean Dollar Currency</summary>
		public static Currency ZDollarCurrency = CurrencyFactory(CurrencyID.ZDOLLAR);

		/// <summary>The Zambian Kwacha Currency</summary>
		public static Currency ZKwachaCurrency = CurrencyFactory(CurrencyID.ZKWACHA);

		/// <summary>The Euro Currency.</summary>
		public static Currency EuroCurrency = CurrencyFactory(CurrencyID.EURO);

		/// <summary>The Albanian Lek Currency</summary>
		public static Currency LekCurrency = CurrencyFactory(CurrencyID.LEK);

		/// <summary>The Russian Ruble Currency</summary>
		public static Currency BRoubleCurrency = CurrencyFactory(CurrencyID.BROUBLE);

		/// <summary>The Bulgarian Lev Currency</summary>
		public static Currency LevCurrency = CurrencyFactory(CurrencyID.LEV);

		/// <summary>The Croatian Kuna Currency</summary>
		public static Currency KunaCurrency = CurrencyFactory(CurrencyID.KUNA);

		/// <summary>The Kazakhstani Tenge Currency</summary>
		public static Currency TengeCurrency = CurrencyFactory(CurrencyID.TENGE);

		/// <summary>The Kyrgyzstani Som Currency.</summary>
		public static Currency SomCurrency = CurrencyFactory(CurrencyID.SOM);

		/// <summary>The Latvian Lat Currency</summary>
		public static Currency LatCurrency = CurrencyFactory(CurrencyID.LAT);

		/// <summary>The Lithuanian Litas Currency</summary>
		public static Currency LitasCurrency = CurrencyFactory(CurrencyID.LITAS);

		/// <summary>The Macedonian Denar Currency</summary>
		public static Currency DenarCurrency = CurrencyFactory(CurrencyID.DENAR);

		/// <summary>The Moldovan Leu Currency</summary>
		public static Currency MLeuCurrency = CurrencyFactory(CurrencyID.MLEU);

		/// <summary>The Romanian Leu Currency</summary>
		public static Currency RLeuCurrency = CurrencyFactory(CurrencyID.RLEU);

		/// <summary>The Slovak Koruna Currency.</summary>
		public static Currency KorunaCurrency = CurrencyFactory(CurrencyID.KORUNA);

		/// <summary>The Slovenian Tolar Currency</summary>
		public static Currency TolarCurrency = CurrencyFactory(CurrencyID.TOLAR);

		/// <summary>The Ukranian Hryvnia Currency</summary>
		public static Currency HryvniaCurrency = CurrencyFactory(CurrencyID.HRYVNIA);

		/// <summary>The Uzbekistani Sum Currency</summary>
		public static Currency SumCurrency = CurrencyFactory(CurrencyID.SUM);

		/// <summary>The Yemeni Dinar Currency</summary>
		public static Currency YDinarCurrency = CurrencyFactory(CurrencyID.YDINAR);

		/// <summary>The Angolan Kwanza Currency</summary>
		public static Currency AnKwanzaCurrency = CurrencyFactory(CurrencyID.ANKWANZA);

		/// <summary>The Burundi Franc Currency</summary>
		public static Currency BuFrancCurrency = CurrencyFactory(CurrencyID.BUFRANC);

		/// <summary>The Cuban Franc Currency</summary>
		public static Currency DFrancCurrency = CurrencyFactory(CurrencyID.DFRANC);

		/// <summary>The Dalasi Currency.</summary>
		public static Currency DalasiCurrency = CurrencyFactory(CurrencyID.DALASI);

		/// <summary>The Ghanaian Cedi Currency</summary>
		public static Currency CediCurrency = CurrencyFactory(CurrencyID.CEDI);

		/// <summary>The Guinea Franc Currency</summary>
		public static Currency GRFrancCurrency = CurrencyFactory(CurrencyID.GRFRANC);

		/// <summary>The Lesotho Loti Currency</summary>
		public static Currency LotiCurrency = CurrencyFactory(CurrencyID.LOTI);

		/// <summary>The Liberian Dollar Currency</summary>
		public static Currency LDollarCurrency = CurrencyFactory(CurrencyID.LDOLLAR);

		/// <summary>The Mauritanian Ouguiya Currency</summary>
		public static Currency OuguiyaCurrency = CurrencyFactory(CurrencyID.OUGUIYA);

		/// <summary>The Mozambique Metical Currency</summary>
		public static Currency MeticalCurrency = CurrencyFactory(CurrencyID.METICAL);

		/// <summary>The Namibian Dollar Currency</summary>
		public static Currency NDollarCurrency = CurrencyFactory(CurrencyID.NDOLLAR);

		/// <summary>The Somali Shilling Currency</summary>
		public static Currency SShillingCurrency = CurrencyFactory(CurrencyID.SSHILLING);

		/// <summary>The Sudanese Dinar Currency</summary>
		public static Currency SDinarCurrency = CurrencyFactory(CurrencyID.SDINAR);

		/// <summary>The Zairean New Zaire ('Nouveaux Zaire') Currency</summary>
		public static Currency ZaireCurrency = CurrencyFactory(CurrencyID.ZAIRE);

		/// <summary>The Cambodian Riel Currency</summary>
		public static Currency RielCurrency = CurrencyFactory(CurrencyID.RIEL);

		/// <summary>The Nepalese Rupee Currency</summary>
		public static Currency NRupeeCurrency = CurrencyFactory(CurrencyID.NRUPEE);

		/// <summary>The Vietnamese Dong Currency</summary>
		public static Currency DongCurrency = CurrencyFactory(CurrencyID.DONG);

		/// <summary>The Iranian Rial Currency</summary>
		public static Currency IRiyalCurrency = CurrencyFactory(CurrencyID.IRIYAL);

		/// <summary>The Iraqi Dinar Currency</summary>
		public static Currency IDinarCurrency = CurrencyFactory(CurrencyID.IDINAR);

		/// <summary>The Libyan Dinar Currency</summary>
		public static Currency LDinarCurrency = CurrencyFactory(CurrencyID.LDINAR);

		/// <summary>The Syrian Pound Currency</summary>
		public static Currency SpoundCurrency = CurrencyFactory(CurrencyID.SPOUND);

		/// <summary>Unknown currency</summary>
		public static Currency UnknownCurrency = CurrencyFactory(CurrencyID.CurrencyCount);
		#endregion

		/// <summary>Returns each currency in no particular order</summary>
		public static ICollection<Currency> AllCurrencies()
		{
			// Returns the dictionary's live value collection, not a copy, and its order is not
			// defined. Callers should not modify it.
			return allCurrencies.Values;
		}

		/// <summary>Finds a Currency by CurrencyID.</summary>
		public static Currency FindCurrencyByID(CurrencyID id)
		{
			Currency ret;
			// IDs with no registered instance map to UnknownCurrency, never to null. This keeps
			// lookup working if an enum member is added without a matching field.
			if(!allCurrencies.TryGetValue(id, out ret)) {
				// this shouldn't happen unless update Currency enum
				return UnknownCurrency;
			}
			return ret;
		}

		/// <summary>Finds a Currency by its fullname.</summary>
		public static Currency FindCurrencyByFullName(string name)
		{
			// Compares against the localized full name, which stays null until
			// BuildLocalizedDescriptors has run. Before that, no non-null name matches. Matching
			// is exact and case-sensitive, and a name that is not found gives null.
			foreach (KeyValuePair<Currency.CurrencyID, Currency> kvp in allCurrencies) {
				Currency curr = kvp.Value;
				if (curr.fullName == name)
					return curr;
			}
			return null;
		}

		private string toStringString;
		/// <summary>Returns a pretty printed version of this Currency.</summary>
		/// <remarks>
		/// <para>
		/// The expected output is "id: full, short, rtShort", where id is CurrencyID.
		/// If either of short or rtShort are not specified, then the corresponding ", short" nad/or ", rtShort" phrase will not print.
		/// </para>
		/// </remarks>
		public override string ToString()
		{
			// Built once and cached. The cached text holds whatever names were set at the first
			// call, and a later BuildLocalizedDescriptors does not change it. For example, a call
			// made before localization prints "DOLLAR: " with an empty full name.
			if (toStringString == null) {
				StringBuilder retCmp = new StringBuilder(id.ToString());
				retCmp.Append(": " + FullName);
				// The short-name parts are added only when the value is non-empty. After
				// localization a missing short name is "", so it is left out.
				if (ShortName != null && ShortName.Length > 0)
					retCmp.Append (", short:" + ShortName);
				if (RTShortName != null && RTShortName.Length > 0)
					retCmp.Append (", rtShort:" + RTShortName);
				toStringString = retCmp.ToString ();
			}
			return toStringString;
		}

		private CurrencyID id;
		
		/// <summary>Access the decimal-valued ID of this currency.</summary>
		public int IntVal
		{
			// The enum position, for example DOLLAR is 0 and YEN is 1. Inserting a member earlier
			// in the enum changes the values of all members after it.
			get { return (int) id; }
		}

		/// <summary>Access the ID of this Currency.</summary>
		public CurrencyID ID
		{
			get { return id; }
		}

		/// <summary>Access the RT short name of this currency.  It might not be specified.</summary>
		public string RTShortName
		{
			get { return rtShortName; }	
	  }
		private string rtShortName;

		/// <summary>Access the (localized) full name of this currency.  It might not be specified.</summary>
		public string FullName
		{
			get { return fullName; }
		}
		private string fullName;
		
		/// <summary>Access the (localized) short name of this currency.  It might not be specified.</summary>
		public string ShortName
		{
			get { return shortName; }
		}
		private string shortName;

		/// <summary>Returns the English-only name of this currency (ie, "DOLLAR").</summary>
		public string InvariantName
		{
			get
			{
				// The enum member name, which is the same in every culture. It also serves as the
				// resource-key prefix.
				return id.ToString();
			}
		}


		#region IComparable implementation
		/// <summary>
		/// Compares to another Currency.
		/// </summary>
		/// <remarks></remarks>
		/// <returns>
		/// A <see cref="System.Int32"/>
		/// </returns>
		/// <param name="obj">
		/// A <see cref="System.Object"/>
		/// </param>
		public int CompareTo(object obj) {
			Currency that = obj as Currency;
			// Anything that is not a Currency, including null, sorts before this one.
			if(null == that) {
				// Can't compare apples to oranges.
				return -1;
			}
				
			// Orders by enum position. Both values are small non-negative positions, so the
			// subtraction cannot overflow.
			return (int)this.id - (int)that.id;
		}
		#endregion

		#region equals
		/// <summary>Two Currencies are equivalent iff they are of the same class.</summary>
		public override bool Equals(object obj)
		{
			Currency that = obj as Currency;
			// Equal exactly when the IDs match, and with one instance per ID this matches
			// reference identity.
			return null != that && that.ID == this.ID;
		}

		/// <summary>Yields an appropriate hashcode for each Currency.</summary>
		public override int GetHashCode()
		{
			// Uses the same ID as Equals, so equal currencies always share a hash code.
			return (int) ID;
		}
		#endregion
		
		/// <summary>
		/// Build the locallly translated descriptions for the currencies.
		/// Use the currency InvariantName as the resource key.
		/// Missing translations are substituted with the English text.
		/// </summary>
		/// <remarks>
		/// This method should be called by the connect action only.
		/// It depends on the UICultureInfo being updated from the ASAP WS.
		/// </remarks>
		internal static void BuildLocalizedDescriptors() {
			// Reads resources associated with the Currency type, using keys such as
			// "DOLLAR.FullName", "DOLLAR.ShortName" and "DOLLAR.RTShortName".
			ResourceManager localizations = new ResourceManager(typeof(Currency));
			foreach (KeyValuePair<Currency.CurrencyID, Currency> kvp in allCurrencies) {
				Currency curr = kvp.Value;
				string invariant = curr.InvariantName;

				// Uses the UI culture held by UberMgr, so that culture must be set before this
				// runs.
				string fullname = localizations.GetString(curr.InvariantName + ".FullName", UberMgr.Instance.UICultureInfo);
				// A missing full name falls back to the invariant name, so FullName is never null
				// after this method. Short names fall back to "" instead.
				if (fullname == null) fullname = invariant;
				curr.fullName = fullname;

				string shortname = localizations.GetString(curr.InvariantName + ".ShortName", UberMgr.Instance.UICultureInfo);
				if (shortname == null) shortname = "";
				curr.shortName = shortname;

				string rtshortname = localizations.GetString(curr.InvariantName + ".RTShortName", UberMgr.Instance.UICultureInfo);
				if (rtshortname == null) rtshortname = "";
				curr.rtShortName = rtshortname;
			}
			// The manager is created per call and its resource sets are released once every
			// currency has been filled in.
			localizations.ReleaseAllResources();
		}
	}
}
