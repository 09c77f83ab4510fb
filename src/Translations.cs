using UnityEngine;
using System.Collections.Generic;
using System;

public enum LanguageCode {
	N,
	AA, AB, AF, AM, AR, AS, AY, AZ,
	BA, BE, BG, BH, BI, BN, BO, BR,
	CA, CO, CS, CY,
	DA, DE, DZ,
	EL, EN, EO, ES, ET, EU,
	FA, FI, FJ, FO, FR, FY,
	GA, GD, GL, GN, GU,
	HA, HE, HI, HR, HU, HY,
	IA, ID, IE, IK, IN, IS, IT, IU, IW,
	JA, JI, JW,
	KA, KK, KL, KM, KN, KO, KS, KU, KY,
	LA, LN, LO, LT, LV,
	MG, MI, MK, ML, MN, MO, MR, MS, MT, MY,
	NA, NE, NL, NL_BE, NO,
	OC, OM, OR,
	PA, PL, PS, PT,
	QU,
	RM, RN, RO, RO_MO, RU, RU_MO, RW,
	SA, SD, SG, SH, SI, SK, SL, SM, SN, SO, SQ, SR, SS, ST, SU, SV, SV_FI, SW,
	TA, TE, TG, TH, TI, TK, TL, TN, TO, TR, TS, TT, TW,
	UG, UK, UR, UZ,
	VI, VO,
	WO,
	XH,
	YI, YO,
	ZA, ZH, ZH_TW, ZH_HK, ZH_CN, ZH_SG, ZU,
	ENGLISH
}

public static class Translations
{
	public class Translation
	{
		public string key;
		public string [] translations;
	}

	static Dictionary <string, Translation> translations = new Dictionary<string, Translation>();
	static Dictionary <string, string> keys = new Dictionary<string, string>();

	static LanguageCode currentLanguage = LanguageCode.N;
	static string [] languages = null;
	static Dictionary<LanguageCode, string> readableLanguage = new Dictionary<LanguageCode, string>();

	static List<SubTranslate> subTranslation = new List<SubTranslate>();

	static Translations()
	{
		Initialize();
	}

	public static LanguageCode CurrentLanguage
	{
		get 
		{
			if( currentLanguage == LanguageCode.N )
			{
				int lang = PlayerPrefs.GetInt("Language", -1);

				if( lang == -1 )
				{
					currentLanguage = LanguageCode.EN;
					lang = (int)currentLanguage;
#if !UNITY_WEBPLAYER
					PlayerPrefs.SetInt("Language", lang);
					PlayerPrefs.Save();
#endif
				}
				else
				{
					currentLanguage = (LanguageCode)lang;
				}
			}

			return currentLanguage;
		}

		set 
		{
			bool changed = (currentLanguage != value);
			currentLanguage = value;

			int lang = (int)currentLanguage;
#if !UNITY_WEBPLAYER
			PlayerPrefs.SetInt("Language", lang);
			PlayerPrefs.Save();
#endif
		}
	}


	public static string[] Languages
	{
		get
		{
			if( languages == null )
			{
				languages = new string [3];
				languages[0] = "EN";
				languages[1] = "AR";
				languages[2] = "RU";
			}

			return languages;
		}
	}

	public static Dictionary <string, Translation> Dictionary
	{
		get
		{
			return translations;
		}
	}

	static List<List<string>> fromString(string csvText)
	{
		List<List<string>> result = new List<List<string>>();

		System.StringSplitOptions option = new System.StringSplitOptions();

		string [] lines = csvText.Split(new string[]{"_n_"}, option );

		for( int i = 0; i < lines.Length; ++i )
		{
			List<string> difference = new List<string>();

			string [] words = lines[i].Split(new string[]{"_,_"}, option);

			difference.AddRange( words );
			result.Add( difference );
		}

		return result;
	}

	public static void Initialize()
	{
		translations.Clear();

		TextAsset asset = Resources.Load<TextAsset>( "Translations" );

		if( asset == null )
		{
			Debug.LogError( "language asset not found" );
			return;
		}

		string csv = asset.text;

		List<List<string>> text = fromString( csv );

		for( int i = 0; i < text.Count; ++i )
		{
			List<string> tranlations = text[i];

			if( tranlations.Count <= 1 ) continue;

			string key = tranlations[0].Replace("\\n", "\n");
			if( string.IsNullOrEmpty( key ) ) continue;

			key = key.Trim();

			Translation tranlation = null;

			if( translations.TryGetValue( key, out tranlation ) )
			{
				Debug.LogError( "Translations for " + key + " already exists" );
			}
			else
			{
				tranlation = new Translation();
				tranlation.translations = new string[ Languages.Length ];
				translations[ key ] = tranlation;

				if( tranlations.Count > 1 )
				{
					tranlation.translations[0] = tranlations[1];
					keys[tranlations[1]] = key;
				}

				if( tranlations.Count > 2 )
				{
					tranlation.translations[1] = tranlations[2];
					keys[tranlations[2]]  = key;
				}

				if( tranlations.Count > 3 )
				{
					tranlation.translations[2] = tranlations[3];
					keys[tranlations[3]]  = key;
				}
			}
		}


		readableLanguage.Clear();

		readableLanguage[LanguageCode.N] = "null";
		readableLanguage[LanguageCode.AA] = "Afar";
		readableLanguage[LanguageCode.AB] = "Abkhazian";
		readableLanguage[LanguageCode.AF] = "Afrikaans";
		readableLanguage[LanguageCode.AM] = "Amharic";
		readableLanguage[LanguageCode.AR] = "Arabic";
		readableLanguage[LanguageCode.AS] = "Assamese";
		readableLanguage[LanguageCode.AY] = "Aymara";
		readableLanguage[LanguageCode.AZ] = "Azerbaijani";
		readableLanguage[LanguageCode.BA] = "Bashkir";
		readableLanguage[LanguageCode.BE] = "Byelorussian";
		readableLanguage[LanguageCode.BG] = "Bulgarian";
		readableLanguage[LanguageCode.BH] = "Bihari";
		readableLanguage[LanguageCode.BI] = "Bislama";
		readableLanguage[LanguageCode.BN] = "Bengali";
		readableLanguage[LanguageCode.BO] = "Tibetan";
		readableLanguage[LanguageCode.BR] = "Breton";
		readableLanguage[LanguageCode.CA] = "Catalan";
		readableLanguage[LanguageCode.CO] = "Corsican";
		readableLanguage[LanguageCode.CS] = "Czech";
		readableLanguage[LanguageCode.CY] = "Welch";
		readableLanguage[LanguageCode.DA] = "Danish";
		readableLanguage[LanguageCode.DE] = "German";
		readableLanguage[LanguageCode.DZ] = "Bhutani";
		readableLanguage[LanguageCode.EL] = "Greek";
		readableLanguage[LanguageCode.EN] = "English";
		readableLanguage[LanguageCode.EO] = "Esperanto";
		readableLanguage[LanguageCode.ES] = "Spanish";
		readableLanguage[LanguageCode.ET] = "Estonian";
		readableLanguage[LanguageCode.EU] = "Basque";
		readableLanguage[LanguageCode.FA] = "Persian";
		readableLanguage[LanguageCode.FI] = "Finnish";
		readableLanguage[LanguageCode.FJ] = "Fiji";
		readableLanguage[LanguageCode.FO] = "Faeroese";
		readableLanguage[LanguageCode.FR] = "French";
		readableLanguage[LanguageCode.FY] = "Frisian";
		readableLanguage[LanguageCode.GA] = "Irish";
		readableLanguage[LanguageCode.GD] = "Scots Gaelic";
		readableLanguage[LanguageCode.GL] = "Galician";
		readableLanguage[LanguageCode.GN] = "Guarani";
		readableLanguage[LanguageCode.GU] = "Gujarati";
		readableLanguage[LanguageCode.HA] = "Hausa";
		readableLanguage[LanguageCode.HI] = "Hindi";
		readableLanguage[LanguageCode.HE] = "Hebrew";
		readableLanguage[LanguageCode.HR] = "Croatian";
		readableLanguage[LanguageCode.HU] = "Hungarian";
		readableLanguage[LanguageCode.HY] = "Armenian";
		readableLanguage[LanguageCode.IA] = "Interlingua";
		readableLanguage[LanguageCode.ID] = "Indonesian";
		readableLanguage[LanguageCode.IE] = "Interlingue";
		readableLanguage[LanguageCode.IK] = "Inupiak";
		readableLanguage[LanguageCode.IN] = "former Indonesian";
		readableLanguage[LanguageCode.IS] = "Icelandic";
		readableLanguage[LanguageCode.IT] = "Italian";
		readableLanguage[LanguageCode.IU] = "Inuktitut (Eskimo)";
		readableLanguage[LanguageCode.IW] = "DEPRECATED: former Hebrew";
		readableLanguage[LanguageCode.JA] = "Japanese";
		readableLanguage[LanguageCode.JI] = "DEPRECATED: former Yiddish";
		readableLanguage[LanguageCode.JW] = "Javanese";
		readableLanguage[LanguageCode.KA] = "Georgian";
		readableLanguage[LanguageCode.KK] = "Kazakh";
		readableLanguage[LanguageCode.KL] = "Greenlandic";
		readableLanguage[LanguageCode.KM] = "Cambodian";
		readableLanguage[LanguageCode.KN] = "Kannada";
		readableLanguage[LanguageCode.KO] = "Korean";
		readableLanguage[LanguageCode.KS] = "Kashmiri";
		readableLanguage[LanguageCode.KU] = "Kurdish";
		readableLanguage[LanguageCode.KY] = "Kirghiz";
		readableLanguage[LanguageCode.LA] = "Latin";
		readableLanguage[LanguageCode.LN] = "Lingala";
		readableLanguage[LanguageCode.LO] = "Laothian";
		readableLanguage[LanguageCode.LT] = "Lithuanian";
		readableLanguage[LanguageCode.LV] = "Latvian, Lettish";
		readableLanguage[LanguageCode.MG] = "Malagasy";
		readableLanguage[LanguageCode.MI] = "Maori";
		readableLanguage[LanguageCode.MK] = "Macedonian";
		readableLanguage[LanguageCode.ML] = "Malayalam";
		readableLanguage[LanguageCode.MN] = "Mongolian";
		readableLanguage[LanguageCode.MO] = "Moldavian";
		readableLanguage[LanguageCode.MR] = "Marathi";
		readableLanguage[LanguageCode.MS] = "Malay";
		readableLanguage[LanguageCode.MT] = "Maltese";
		readableLanguage[LanguageCode.MY] = "Burmese";
		readableLanguage[LanguageCode.NA] = "Nauru";
		readableLanguage[LanguageCode.NE] = "Nepali";
		readableLanguage[LanguageCode.NL] = "Dutch (Standard)";
		readableLanguage[LanguageCode.NL_BE] = "Dutch (Belgium)";
		readableLanguage[LanguageCode.NO] = "Norwegian";
		readableLanguage[LanguageCode.OC] = "Occitan";
		readableLanguage[LanguageCode.OM] = "(Afan) Oromo";
		readableLanguage[LanguageCode.OR] = "Oriya";
		readableLanguage[LanguageCode.PA] = "Punjabi";
		readableLanguage[LanguageCode.PL] = "Polish";
		readableLanguage[LanguageCode.PS] = "Pashto";
		readableLanguage[LanguageCode.PT] = "Portuguese";
		readableLanguage[LanguageCode.QU] = "Quechua";
		readableLanguage[LanguageCode.RM] = "Rhaeto-Romance";
		readableLanguage[LanguageCode.RN] = "Kirundi";
		readableLanguage[LanguageCode.RO] = "Romanian";
		readableLanguage[LanguageCode.RO_MO] = "Romanian (Republic of Moldova)";
		readableLanguage[LanguageCode.RU] = "Russian";
		readableLanguage[LanguageCode.RU_MO] = "Russian (Republic of Moldova)";
		readableLanguage[LanguageCode.RW] = "Kinyarwanda";
		readableLanguage[LanguageCode.SA] = "Sanskrit";
		readableLanguage[LanguageCode.SD] = "Sindhi";
		readableLanguage[LanguageCode.SG] = "Sangro";
		readableLanguage[LanguageCode.SH] = "Serbo-Croatian";
		readableLanguage[LanguageCode.SI] = "Singhalese";
		readableLanguage[LanguageCode.SK] = "Slovak";
		readableLanguage[LanguageCode.SL] = "Slovenian";
		readableLanguage[LanguageCode.SM] = "Samoan";
		readableLanguage[LanguageCode.SN] = "Shona";
		readableLanguage[LanguageCode.SO] = "Somali";
		readableLanguage[LanguageCode.SQ] = "Albanian";
		readableLanguage[LanguageCode.SR] = "Serbian";
		readableLanguage[LanguageCode.SS] = "Siswati";
		readableLanguage[LanguageCode.ST] = "Sesotho";
		readableLanguage[LanguageCode.SU] = "Sudanese";
		readableLanguage[LanguageCode.SV] = "Swedish";
		readableLanguage[LanguageCode.SV_FI] = "Swedish (finland)";
		readableLanguage[LanguageCode.SW] = "Swahili";
		readableLanguage[LanguageCode.TA] = "Tamil";
		readableLanguage[LanguageCode.TE] = "Tegulu";
		readableLanguage[LanguageCode.TG] = "Tajik";
		readableLanguage[LanguageCode.TH] = "Thai";
		readableLanguage[LanguageCode.TI] = "Tigrinya";
		readableLanguage[LanguageCode.TK] = "Turkmen";
		readableLanguage[LanguageCode.TL] = "Tagalog";
		readableLanguage[LanguageCode.TN] = "Setswana";
		readableLanguage[LanguageCode.TO] = "Tonga";
		readableLanguage[LanguageCode.TR] = "Turkish";
		readableLanguage[LanguageCode.TS] = "Tsonga";
		readableLanguage[LanguageCode.TT] = "Tatar";
		readableLanguage[LanguageCode.TW] = "Twi";
		readableLanguage[LanguageCode.UG] = "Uigur";
		readableLanguage[LanguageCode.UK] = "Ukrainian";
		readableLanguage[LanguageCode.UR] = "Urdu";
		readableLanguage[LanguageCode.UZ] = "Uzbek";
		readableLanguage[LanguageCode.VI] = "Vietnamese";
		readableLanguage[LanguageCode.VO] = "Volapuk";
		readableLanguage[LanguageCode.WO] = "Wolof";
		readableLanguage[LanguageCode.XH] = "Xhosa";
		readableLanguage[LanguageCode.YI] = "Yiddish";
		readableLanguage[LanguageCode.YO] = "Yoruba";
		readableLanguage[LanguageCode.ZA] = "Zhuang";
		readableLanguage[LanguageCode.ZH] = "Chinese Simplified";
		readableLanguage[LanguageCode.ZH_TW] = "Chinese Traditional / Chinese (Taiwan)";
		readableLanguage[LanguageCode.ZH_HK] = "Chinese (Hong Kong SAR)";
		readableLanguage[LanguageCode.ZH_CN] = "Chinese (PRC)";
		readableLanguage[LanguageCode.ZH_SG] = "Chinese (Singapore)";
		readableLanguage[LanguageCode.ZU] = "Zulu";
	}

	class SubTranslate
	{
		public string text;
		public bool translate;
	}

	static bool checkfor_t( string input, ref List<SubTranslate> subTranslation )
	{
		bool found = false;

		int ind = -1;

		while( (ind = input.IndexOf( "_t" ) ) != -1 )
		{
			found = true;

			string text = input.Substring( 0, ind );

			if( !string.IsNullOrEmpty( text ) )
			{
				text = text.Trim(new char[]{' '});
			}

			input = input.Substring( ind + 2 );

			if( !string.IsNullOrEmpty( text ) )
			{
				subTranslation.Add( new SubTranslate() { text = text, translate = true } );
			}

			ind = input.IndexOf( "t_" );

			if( ind != -1 )
			{
				text = input.Substring( 0, ind );
				if( !string.IsNullOrEmpty( text ) )
				{
					text = text.Trim(new char[]{' '});
				}


				if( !string.IsNullOrEmpty( text ) )
				{
					subTranslation.Add( new SubTranslate() { text = text, translate = true } );
				}

				input = input.Substring( ind + 2 );
			}
			else
			{
				Debug.LogError( "can not find t_" );
			}

			if( !string.IsNullOrEmpty( input ) )
			{
				if( input.IndexOf( "_t" ) == -1 )
				{
					subTranslation.Add( new SubTranslate() { text = input.Trim(new char[]{' '}), translate = true } );
				}
			}
		}

		if( !found )
		{
			if( !string.IsNullOrEmpty( input ) )
			{
				subTranslation.Add( new SubTranslate() { text = input.Trim(new char[]{' '}), translate = true } );
			}
		}

		return found;
	}

	static bool checkfor_s( int i, ref List<SubTranslate> subTranslation )
	{
		SubTranslate subT = subTranslation[i];
		subTranslation.RemoveAt( i );

		bool found = false;

		int ind = -1;

		while( (ind = subT.text.IndexOf( "_s" ) ) != -1 )
		{
			found = true;

			string text = subT.text.Substring( 0, ind );

			if( !string.IsNullOrEmpty( text ) )
			{
				text = text.Trim(new char[]{' '});
			}

			subT.text = subT.text.Substring( ind + 2 );

			if( !string.IsNullOrEmpty( text ) )
			{
				subTranslation.Insert( i++, new SubTranslate() { text = text, translate = true } );
			}

			ind = subT.text.IndexOf( "s_" );

			if( ind != -1 )
			{
				text = subT.text.Substring( 0, ind );
				if( !string.IsNullOrEmpty( text ) )
				{
					text = text.Trim(new char[]{' '});
				}


				if( !string.IsNullOrEmpty( text ) )
				{
					subTranslation.Insert( i++, new SubTranslate() { text = text } );
				}

				subT.text = subT.text.Substring( ind + 2 );
			}
			else
			{
				Debug.LogError( "can not find s_" );
			}
		}

		if( !found )
		{
			subTranslation.Insert( i++, subT );
		}
		else
		{
			if( !string.IsNullOrEmpty( subT.text ) )
			{
				subTranslation.Insert( i, new SubTranslate() { text = subT.text.Trim(new char[]{' '}), translate = true } );
			}
		}

		return found;
	}


	static void parseTranslation( string input )
	{
		subTranslation.Clear();

		checkfor_t( input, ref subTranslation );

		for( int i = 0; i < subTranslation.Count; ++i )
		{
			checkfor_s( i, ref subTranslation );
		}
	}

	public static string Get( string key )
	{
		return Get( key, CurrentLanguage );
	}

	public static string Get( string key, LanguageCode code )
	{
		if( !string.IsNullOrEmpty( key ) )
		{
			key = key.Trim(new char[]{' '});
			key = key.Replace( "\\n", "\n" );
		}

		subTranslation.Clear();
		parseTranslation( key );

		string result = string.Empty;

		for( int i = 0; i < subTranslation.Count; ++i )
		{
			if( subTranslation[i].translate == false )
			{
				result += subTranslation[i].text;
				if( i < ( subTranslation.Count - 1)  ) 
					result += " ";

				continue;
			}

			Translation t = null;

			if( subTranslation[i].text == "\n" )
			{
				result += "\n";
			}
			else if( translations.TryGetValue( subTranslation[i].text, out t ) )
			{
				if( code == LanguageCode.EN )
				{
					result += t.translations[0];
				}

				if( code == LanguageCode.AR )
				{
					result += t.translations[1];
				}

				if( code == LanguageCode.RU )
				{
					result += t.translations[2];
				}

				if( i < ( subTranslation.Count - 1)  ) 
					result += " ";

			}
			else
			{
				return key;
			}
		}

		return result;
	}

	public static string Translate( string sentece )
	{
		return Translate (sentece, CurrentLanguage);
	}

	public static string Translate( string sentence, LanguageCode code )
	{
		string key = keys[sentence];
		return Get (key, code);
	}

	public static void SwitchLanguageTo( LanguageCode code )
	{
		CurrentLanguage = code;

		LocalizeContainer [] containers = UnityEngine.Object.FindObjectsOfType(typeof(LocalizeContainer)) as LocalizeContainer[];

		for( int i = 0; i < containers.Length; ++i )
		{
			containers[i].SendMessage( "SwitchLanguage", code );
		}

		TextureLocalizeContainer [] textures = UnityEngine.Object.FindObjectsOfType(typeof(TextureLocalizeContainer)) as TextureLocalizeContainer[];

		for( int i = 0; i < textures.Length; ++i )
		{
			textures[i].SendMessage( "SwitchLanguage", code );
		}

		ResetGraphics();
	}

	public static void ResetGraphics()
	{
		UITextureDynamic [] dynamicTextures = UnityEngine.Object.FindObjectsOfType(typeof(UITextureDynamic)) as UITextureDynamic[];

		foreach( UITextureDynamic dynamicTexture in dynamicTextures )
		{
			dynamicTexture.Set();
		}

	}

	public static bool IsCurrentLanguage( LanguageCode code )
	{
		return CurrentLanguage == code;
	}

	public static string GetReadableName( this LanguageCode _this )
	{
		string retVal;
		if( readableLanguage.TryGetValue( _this, out retVal ) )
			return retVal;

		return _this.ToString();
	}
}
